using UnityEngine;


/// <summary>
/// This script demonstrates how a character move can be achieved with the use of RootMotionComputer. Root motion
/// results are applied using a CharacterController and some user input. All animations are placed in one imported
/// animation. This is just a matter of importing regardless of having them inside the fbx in practice. Eg. idle, walk run,
/// etc.., are inside the fbx. All animations are set to loop, the controller isn't generic animation system or a worthy
/// character locomotion model it is just an animation and character movement demo. 
/// Most part of the code deals with CharacterController object and what it does is quite similar to ComputeRootMotion function.
/// They are both user driven, they move or turn when user requests. The turning mechanism is based on simple Transform.Rotate function.
/// </summary>
[AddComponentMenu("Mixamo/Demo/Root Motion Character")]
public class RootMotionCharacterControlDRAGON : MonoBehaviour
{
	/// <summary>
	/// Taken from this object when left empty in the editor.
	/// </summary>
	public RootMotionComputer computer;
	public CharacterController character;
	public float turningSpeed = 90.0f;
	
	// Use this for initialization
	void Start ()
	{
		if(computer == null)
			computer = GetComponent(typeof(RootMotionComputer)) as RootMotionComputer;
		
		if(character == null)
			character = GetComponent(typeof(CharacterController)) as CharacterController;
		
		// Motion is computed but applied here in LateUpdate through the CharacterController, not
		// by the computer.
		computer.applyMotion = false;
		computer.isManagedExternally = true;
		computer.computationMode = RootMotionComputationMode.ZTranslation;
		computer.Initialize();
		
		// configure layers and wrap modes of the animations
		animation["idle"].layer = 0;
		animation["idle"].wrapMode = WrapMode.Loop;
		
		// Walk and run share layer 1 so they blend with each other above idle.
		animation["walk"].layer = 1;
		animation["walk"].wrapMode = WrapMode.Loop;
		
		animation["run"].layer = 1;
		animation["run"].wrapMode = WrapMode.Loop;
		
		// One-shot actions use layer 3, so they override the lower locomotion layers while they
		// play.
		animation["fly"].layer = 3;
		animation["fly"].wrapMode = WrapMode.Once;
		
		animation["glide"].layer = 3;
		animation["glide"].wrapMode = WrapMode.Once;
		
		animation["takeoff"].layer = 3;
		animation["takeoff"].wrapMode = WrapMode.Once;
		
		animation["fireBreath"].layer = 3;
		animation["fireBreath"].wrapMode = WrapMode.Once;
		
		animation["aerialattack"].layer = 3;
		animation["aerialattack"].wrapMode = WrapMode.Once;
		
		animation["dying"].layer = 3;
		animation["dying"].wrapMode = WrapMode.Once;	

		animation["swooping"].layer = 3;
		animation["swooping"].wrapMode = WrapMode.Once;		
		
		animation["loopturn"].layer = 3;
		animation["loopturn"].wrapMode = WrapMode.Once;				
		
		animation["dive"].layer = 3;
		animation["dive"].wrapMode = WrapMode.Once;						
		// Put idle animation on as the default state
		animation.Play ("idle");
	}

	// Update is called once per frame
	void Update ()
	{
		float speed = 0.0f;
		float runBlend = 0.0f;
		
		if (Input.GetKey ("a"))
		{
			transform.Rotate (Vector3.down * turningSpeed * Time.deltaTime);
		}
		if (Input.GetKey ("d"))
		{
			transform.Rotate (Vector3.up * turningSpeed * Time.deltaTime);
		}
		
		if (Input.GetKeyDown ("w"))
		{
			// Restarts both clips from the start when either is off, so they begin in step.
			if (animation["walk"].weight == 0.0f || animation["run"].weight == 0.0f)
			{
				// reset animations to their start positions for better blending
				animation["walk"].normalizedTime = 0.0f;
				animation["run"].normalizedTime = 0.0f;
			}
		}
		
		if (Input.GetKey ("w"))
		{
			speed = 1.0f;
		}
		
		if (Input.GetKey ("left shift") || Input.GetKey ("right shift"))
		{
			runBlend = 1.0f;
		}

		// speed times runBlend splits weight: walking gives walk 1 and run 0; with shift held, run
		// 1 and walk 0.
		animation.Blend ("run", speed * runBlend, 0.5f);
		animation.Blend ("walk", speed * (1.0f - runBlend), 0.5f);
		
		// Keeps walk and run cycles in step so footsteps line up during the blend.
		animation.SyncLayer(1);
	

		if (Input.GetKeyDown ("1"))
		{
			animation.CrossFade ("fly", 0.2f);
		}
		if (Input.GetKeyDown ("2"))
		{
			animation.CrossFade ("takeoff", 0.2f);
		}
		if (Input.GetKeyDown ("3"))
		{
			animation.CrossFade ("glide", 0.2f);
		}
		if (Input.GetKeyDown ("4"))
		{
			animation.CrossFade ("fireBreath",0.2f);
		}
		if (Input.GetKeyDown ("5"))
		{
			animation.CrossFade ("aerialattack",0.2f);
		}
		if (Input.GetKeyDown ("6"))
		{
			animation.CrossFade ("dying",0.2f);
		}
		if (Input.GetKeyDown ("7"))
		{
			animation.CrossFade ("swooping",0.2f);
		}
		if (Input.GetKeyDown ("8"))
		{
			animation.CrossFade ("dive",0.2f);
		}
		if (Input.GetKeyDown ("9"))
		{
			animation.CrossFade ("loopturn",0.2f);
		}

	}
	
	/// <summary>
	/// Runs after input and animation so the motion for this frame is already sampled.
	/// </summary>
	void LateUpdate ()
	{
		// calling ComputeRootMotion at this point assumes that both the character and the animation has been culled and user 
		// inputs have been processed. We have CharacterController, input and RootMotionComputer components as well as animation
		// so that the update order is important. We want: input, compute, apply root motion, [move object!], compute, ..repeat
		computer.ComputeRootMotion ();
	
		// apply root motion that we just computed in a delta time scale
		// this is the actual character or object move that we want
		character.SimpleMove (transform.TransformDirection (computer.deltaPosition) / Time.deltaTime);
	}
}
