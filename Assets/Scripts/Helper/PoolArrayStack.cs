/*
 * Object pool on top of an ArrayStack: callers push spare objects back, and Pop or Peek fall back
 * to the creation delegate when the stack is empty, logging the pool name each time so misses show
 * up in the log.
 */
namespace Assets.Scripts.Helper
{
    /// <summary>
    /// The factory receives the pool itself, so a created object can keep it and push itself back
    /// later.
    /// </summary>
    public delegate T CreatePoolObjectDelegate<T>(PoolArrayStack<T> pool);

    public class PoolArrayStack<T>
    {
        private readonly CreatePoolObjectDelegate<T> Create;
        private readonly string name;
        private readonly ArrayStack<T> pool = new ArrayStack<T>();

		public PoolArrayStack(CreatePoolObjectDelegate<T> Create, string name)
		{
			this.Create = Create;
			this.name = name;
		}

        public T Push(T value)
        {
            return pool.Push(value);
        }

        public void CreateAndPush()
        {
            pool.Push(Create(this));
        }

        public T Pop()
        {
            if (pool.Count == 0)
            {
                UnityEngine.Debug.Log("Creating a new object in " + name);
            }

            // On an empty pool the new object goes straight to the caller and is not stored.
            return pool.Count == 0 ? Create(this) : pool.Pop();
        }

        public T Peek()
        {
            if (pool.Count == 0)
            {
                UnityEngine.Debug.Log("Creating a new object in " + name);
            }

            if (pool.Count == 0)
            {
                // Unlike Pop, the created object is pushed first, so Peek has one to return and it
                // stays pooled.
                CreateAndPush();
            }

            return pool.Peek();
        }

        public int Count { get { return pool.Count; } }
        public bool IsEmpty { get { return pool.IsEmpty; } }
        public ArrayStack<T> Pool { get { return pool; } }

        public T DebugGet(int i)
        {
            return pool.DebugGet(i);
        }
    }
}
