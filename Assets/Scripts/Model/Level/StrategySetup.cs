/*
 * Builds a run's track from pooled road pieces for one path strategy. StartPath attaches the entry
 * road to the end of the existing chain, inserting a proxy piece when the environment changes.
 * StartPath and ContinuePath each then add a crossroads whose left and right branches are chains
 * of pieces taken from a segment chosen at random or by the current tutorial. Pieces are linked
 * through BackTree and ForwardTree, registered in the level's AllObjects, and given lights, road
 * and wall decorations, and coins. Activate must run first, because it binds the level model and
 * environment and caches the pool ids. Light placement state is static, so it carries over between
 * strategies and roads.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Common;
using Assets.Scripts.Model.Player;
using Assets.Scripts.Runtime;
using GameModel;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Model.Level
{
    [Serializable]
    public class StrategySetup
    {
        // Asset members

        public string Name;
        public string EnvironmentId;
        public PathType PathType;

        public bool Enabled, IsFirst;
        public PathDifficulty Difficulty;
        public RoadModel EnterRoad;
        public CrossroadsModel[] Crossroads;
        public int Weight;

        /// <summary>
        /// Each StartPath draws this path's target length uniformly between MinPathLength and
        /// MaxPathLength. ContinuePath stops adding crossroads once the last road's accumulated
        /// StrategyPathLength reaches it.
        /// </summary>
        public float MinPathLength;
        public float MaxPathLength;

        public SegmentModel[] Segments;

        /// <summary>
        /// Sideways distance from a spline segment's midpoint to a placed light, measured along the
        /// segment's horizontal normal.
        /// </summary>
        public float LightRoadOffset;

        public bool IsTutorial;
        /// <summary>
        /// Tutorial whose segment and crossroads are used while IsTutorial is set.
        /// UpdateRoadTutorial chooses it, and Activate resets it to None.
        /// </summary>
        private TutorialType currentTutorial;

        // Runtime members

        private LevelModel model;
        public PoolSetup Environment;
        private int enterRoadId;
        private int[] idCrossroads;

        private float pathLength;

        /// <summary>
        /// Static, so every StrategySetup shares them. lightPointerIndex picks the environment's
        /// light type and color for the current branch. lightsByRoadCounter keeps the 12-step light
        /// rhythm running across road pieces, so light spacing continues over piece boundaries.
        /// </summary>
        private static int lightPointerIndex, lightsByRoadCounter;

        /// <summary>
        /// Recomputed for each path: coins are generated only when the player has no incomplete
        /// tutorial for this PathType.
        /// </summary>
        private bool enableCoins;
        
        /// <summary>
        /// Must precede StartPath. It binds the level, resolves this strategy's environment by
        /// EnvironmentId, and caches the entry road and crossroads ids that later serve as pool
        /// keys.
        /// </summary>
        public void Activate(LevelModel model)
        {
            this.model = model;

            Environment = model.Environment[EnvironmentId];

            enterRoadId = EnterRoad.Id;

            idCrossroads = new int[Crossroads.Length];
            for (int i = 0; i < Crossroads.Length; ++i)
                idCrossroads[i] = Crossroads[i].Id;

            currentTutorial = TutorialType.None;
        }

        /// <summary>
        /// prevStrategy is null for the level's first path. In that case the entry road also skips
        /// one light slot and five decoration segments.
        /// </summary>
        public void StartPath(StrategySetup prevStrategy)
        {
            // Clears the per-path cache so that IsInsideTutorial re-evaluates for this path.
            cachedIsInsideTutorial = null;
            
            // Runs before enableCoins is computed, so completions recorded by UpdateRoadTutorial
            // are already in the player model when HasIncompletedTutorials is asked.
            UpdateTutorial();
            
            enableCoins = !SerializationHelper.PlayerModel.HasIncompletedTutorials(PathType);

            pathLength = Random.Range(MinPathLength, MaxPathLength);

            PoolObject enterRoadPoolObject = Environment.IdToPool[enterRoadId].Pop();

            // First path of the level: the entry road becomes the current road, with no rotation
            // and nothing behind it. It is shifted so its first spline point lands on the world
            // origin.
            if (model.Road == null)
            {
                model.Road = enterRoadPoolObject;
                enterRoadPoolObject.Activate(-enterRoadPoolObject.RoadModel.GetWorldFirstPoint(Vector3.zero), Vector3.zero, null);
                enterRoadPoolObject.RoadModel.BackTree = null;
            }
            else
            {
                // Otherwise the entry road attaches after the last road reachable through
                // ForwardTree. GetLastRoad throws if model.Road is not a road.
                PoolObject prevPoolObject = GetLastRoad(model.Road);
                // On an environment change, a proxy piece from the previous environment's
                // ProxyPools, keyed by the new EnvironmentId, is inserted first. It takes the coin
                // generator state of the piece before it, and the entry road then attaches to the
                // proxy instead.
                if (prevStrategy != null && prevStrategy.EnvironmentId != EnvironmentId)
                {
                    PoolObject proxy = prevStrategy.Environment.ProxyPools[EnvironmentId].Pop();
                    prevPoolObject.RoadModel.ForwardTree = proxy;
                    float angle = prevPoolObject.RoadModel.WorldExitAngle;
                    proxy.Activate(prevPoolObject.RoadModel.GetWorldLastPoint() - proxy.RoadModel.GetWorldFirstPoint(new Vector3(0, angle, 0)), new Vector3(0, angle, 0), null);
                    model.AllObjects.Add(proxy);
                    proxy.RoadModel.BackTree = prevPoolObject;
                    proxy.CoinGeneratorState.Copy(prevPoolObject.CoinGeneratorState);
                    proxy.EnableRendering(true);
                    prevPoolObject = proxy;
                }
                prevPoolObject.RoadModel.ForwardTree = enterRoadPoolObject;
                float a = prevPoolObject.RoadModel.WorldExitAngle;
                // The piece is rotated to the previous exit yaw minus its own EnterAngle and
                // translated so its first point meets the previous last point. For example, an
                // exit yaw of 90 and an EnterAngle of 10 give a yaw of 80.
                enterRoadPoolObject.Activate(prevPoolObject.RoadModel.GetWorldLastPoint() - enterRoadPoolObject.RoadModel.GetWorldFirstPoint(new Vector3(0, a, 0)), new Vector3(0, a - enterRoadPoolObject.RoadModel.EnterAngle, 0), null);
                enterRoadPoolObject.RoadModel.BackTree = prevPoolObject;
                enterRoadPoolObject.RoadModel.CallGarbageCollector = true;
            }

            // The entry road starts the path's length accumulation with its own spline length;
            // CreateRoad adds each branch piece on top of this.
            enterRoadPoolObject.StrategyPathLength = enterRoadPoolObject.RoadModel.SplineLength;
            model.AllObjects.Add(enterRoadPoolObject);
                                         
            // Lights, decorations and coins are added before rendering is enabled and before the
            // crossroads is appended.
            CreateLightsByRoad(enterRoadPoolObject, prevStrategy == null ? 1 : 0);
            CreateDecorationsOnRoad(enterRoadPoolObject.RoadModel, prevStrategy == null ? 5 : 0);
            CreateDecorationsOnWalls(enterRoadPoolObject.RoadModel);
            if (enableCoins)
                model.CoinGenerator.OnPathCreated(enterRoadPoolObject, Environment, model);
            
            enterRoadPoolObject.EnableRendering(true);

            // adding cross and roads

            AddCrossWithRoads(enterRoadPoolObject, enterRoadPoolObject.RoadModel.WorldExitAngle);
        }

        /// <summary>
        /// Returns true while the path continues, whether or not anything is built, and false once
        /// the path is long enough and no tutorial keeps it going.
        /// </summary>
        public bool ContinuePath()
        {
            // Nothing is built while the current piece is a crossroads. This return also keeps
            // GetLastRoad, which throws when it starts on a crossroads, from being called.
            if (model.Road.CrossroadsModel)
                return true;

            PoolObject lastRoadPO = GetLastRoad(model.Road);
            // The chain already ends in a crossroads whose branches exist, so nothing more is
            // built yet.
            if (lastRoadPO.RoadModel.ForwardTree != null && lastRoadPO.RoadModel.ForwardTree.CrossroadsModel)
                return true;

            // Length reached: the path ends. A tutorial strategy is the exception and keeps
            // extending while the player still has incomplete tutorials for this PathType.
            if (lastRoadPO.StrategyPathLength >= pathLength && (!IsTutorial || !SerializationHelper.PlayerModel.HasIncompletedTutorials(PathType)))
                return false;

            UpdateTutorial();

            AddCrossWithRoads(lastRoadPO, lastRoadPO.RoadModel.WorldExitAngle);

            return true;
        }

        /// <summary>
        /// Appends a crossroads after enterRoadObject at the given yaw, then builds a road chain
        /// for each active side and stores it in LeftTree or RightTree.
        /// </summary>
        private void AddCrossWithRoads(PoolObject enterRoadObject, float angle)
        {
            // In a tutorial the crossroads cycles with the current tutorial's action count; for
            // example, 5 actions over 2 crossroads ids picks index 1. The dictionary indexer needs
            // an entry for currentTutorial in TutorialActions.
            int index = IsTutorial ? MainModel.Instance.PlayerController.TutorialActions[currentTutorial]%idCrossroads.Length : Random.Range(0, idCrossroads.Length);
            PoolObject crossroadsObject = Environment.IdToPool[idCrossroads[index]].Pop();
            CrossroadsModel crossroadsModel = crossroadsObject.CrossroadsModel;
            crossroadsModel.Direction = RoadDirection.None;

            crossroadsModel.BackTree = enterRoadObject;
            RoadDirection allowedDirections = crossroadsModel.AllowedDirections;
            // A crossroads marked Always, or one allowing fewer than both sides, keeps exactly its
            // allowed directions. One allowing both gets Left, Right or Both with about a third
            // chance each; for example, a roll of 0.5 gives Right.
            if ((allowedDirections & RoadDirection.Always) == RoadDirection.Always || (allowedDirections & RoadDirection.Both) != RoadDirection.Both)
                crossroadsModel.ActiveDirections = allowedDirections;
            else
            {
                float v = Random.value;
                crossroadsModel.ActiveDirections = v <= 0.33333334f ? RoadDirection.Left : v <= 0.6666667f ? RoadDirection.Right : RoadDirection.Both;
            }

            crossroadsObject.Activate(enterRoadObject.RoadModel.GetWorldLastPoint() - crossroadsModel.GetWorldFirstPoint(new Vector3(0, angle, 0)),
                new Vector3(0, angle, 0), null);

            enterRoadObject.RoadModel.ForwardTree = crossroadsObject;

            model.AllObjects.Add(crossroadsObject); 
           
            CreateDecorationsOnRoad(crossroadsModel);
            if (enableCoins)
                model.CoinGenerator.OnPathCreated(crossroadsObject, Environment, model);

            // Left branches must end with a total turn between -50 and 60 degrees, and right
            // branches between -60 and 50. Both count their length on from the entry road's
            // StrategyPathLength.
            if ((crossroadsModel.ActiveDirections & RoadDirection.Left) == RoadDirection.Left)
                crossroadsModel.LeftTree = CreateRoad(crossroadsObject, enterRoadObject.StrategyPathLength, 
                    crossroadsModel.GetWorldLeftPoint(), crossroadsModel.WorldLeftExitAngle, -50, 60);

            if ((crossroadsModel.ActiveDirections & RoadDirection.Right) == RoadDirection.Right)
                crossroadsModel.RightTree = CreateRoad(crossroadsObject, enterRoadObject.StrategyPathLength, 
                    crossroadsModel.GetWorldRightPoint(), crossroadsModel.WorldRightExitAngle, -60, 50);

            // Side rendering is left disabled for both directions once the branches are built.
            crossroadsModel.EnableSideRendering(false, RoadDirection.Both);
        }

        /// <summary>
        /// Pops the pieces chosen by GenerateSequence and places them end to end from startPosition
        /// and startAngle. Each piece is linked to its neighbours and the first to parentObject,
        /// and the first piece is returned.
        /// </summary>
        private PoolObject CreateRoad(PoolObject parentObject, float strategyPathLength, Vector3 startPosition, float startAngle, float exitAngleFrom, float exitAngleTo)
        {
            // determine sequence
            int sequenceLength = GenerateSequence(exitAngleFrom, exitAngleTo);

            Vector3 attachPoint = startPosition;
            float attachAngle = startAngle;

            PoolObject firstObject = null, backObject = null;

            // Each branch draws a fresh light type that all of its pieces share;
            // CreateLightsByRoad later clamps it to range.
            lightPointerIndex = Random.Range(0, Environment.LightIndexes.Length);

            for (int i = 0; i < sequenceLength; ++i)
            {
                PoolObject roadObject = Environment.IdToPool[sequenceBuffer[i]].Pop();
                if (firstObject == null)
                    firstObject = roadObject;

                roadObject.Activate(attachPoint - roadObject.RoadModel.GetWorldFirstPoint(new Vector3(0, attachAngle, 0)),
                    new Vector3(0, attachAngle - roadObject.RoadModel.EnterAngle, 0), null);

                // Holds the cumulative length up to the end of this piece. For example, starting
                // at 40 with pieces of 10 and 12 gives 50, then 62.
                strategyPathLength += roadObject.RoadModel.SplineLength;
                roadObject.StrategyPathLength = strategyPathLength;

                model.AllObjects.Add(roadObject);

                // Trap pieces get no lights or decorations. If they have no light of their own,
                // they are still marked lit with the branch color blended 30% from white.
                if (roadObject.RoadModel.TrapAction == TrapActionType.None) // create light and decorations
                {
                    CreateLightsByRoad(roadObject, 0);
                    CreateDecorationsOnRoad(roadObject.RoadModel, 0);
                    CreateDecorationsOnWalls(roadObject.RoadModel);
                }
                else if (!roadObject.RoadModel.OwnLight)
                {
                    roadObject.RoadModel.LightColor = Color.Lerp(Color.white, Environment.LightColors[lightPointerIndex], 0.3f);
                    roadObject.RoadModel.HasLight = true;
                }

                attachAngle = roadObject.RoadModel.WorldExitAngle;
                attachPoint = roadObject.RoadModel.GetWorldLastPoint();

                if (backObject != null)
                {
                    backObject.RoadModel.ForwardTree = roadObject;
                    roadObject.RoadModel.BackTree = backObject;
                }
                else
                    roadObject.RoadModel.BackTree = parentObject;

                backObject = roadObject;
            }

            // Coins are generated once per branch, starting from its first piece.
            if (enableCoins)
                model.CoinGenerator.OnPathCreated(firstObject, Environment, model);

            return firstObject;
        }

        /// <summary>
        /// Static scratch space that GenerateSequence fills and CreateRoad reads straight
        /// afterwards. It is shared by all instances and holds up to 128 ids.
        /// </summary>
        private static int[] sequenceBuffer = new int[128];

        /// <summary>
        /// Picks a segment and resolves each node to a piece id in sequenceBuffer, summing each
        /// piece's turn (ExitAngle minus EnterAngle). If the running turn leaves [exitAngleFrom,
        /// exitAngleTo] at any node, the segment is dropped and another is drawn, so the returned
        /// length is always a whole segment's length. For example, with a window of -50 to 60,
        /// turns of 30 and 30 end at 60 and are accepted, while 30 and 40 reach 70 and cause a
        /// retry.
        /// </summary>
        private int GenerateSequence(float exitAngleFrom, float exitAngleTo)
        {
            int sequenceLength;

            while (true)
            {
                // Tutorial strategies use the fixed segment for the current tutorial; all others
                // draw a segment uniformly.
                SegmentModel segment = IsTutorial ?
                    Segments[TutorialSegmentIndex()] : 
                    Segments[Random.Range(0, Segments.Length)];
                
                float finalSequenceAngle = 0;
                // Plain pieces do not reset prevTrapAction, so the trap rules below compare
                // against the last trap even when plain pieces lie between.
                TrapActionType prevTrapAction = TrapActionType.None;
                int lastFreeLanesKey = 0;
                
                bool outOfAngleWindow = false;

                for (sequenceLength = 0; sequenceLength < segment.Sequence.Length && !outOfAngleWindow; ++sequenceLength)
                {
                    PathNode pathNode = segment.Sequence[sequenceLength];
                    int id = pathNode.GetEffectiveId();
                    // The piece is only peeked here; CreateRoad pops it later.
                    PoolObject roadObject = Environment.IdToPool[id].Peek();

                    // Non-road entries are taken as they are. A Tilt right after a Tilt is kept
                    // only if its FreeLanesKey differs. A Slide right after a Slide is rejected
                    // outside the RoadSlide tutorial. A rejected choice asks the node for another
                    // effective id and checks it again.
                    while (roadObject.RoadModel)
                    {
                        TrapActionType trapAction = roadObject.RoadModel.TrapAction;
                        if (trapAction == TrapActionType.None)
                            break;

                        if (trapAction == TrapActionType.Tilt && prevTrapAction == TrapActionType.Tilt)
                        {
                            if (lastFreeLanesKey != roadObject.RoadModel.FreeLanesKey())
                            {
                                lastFreeLanesKey = roadObject.RoadModel.FreeLanesKey();
                                break;
                            }
                        }
                        else if (trapAction == TrapActionType.Slide && prevTrapAction == TrapActionType.Slide && currentTutorial != TutorialType.RoadSlide)
                        {
                            
                        }
                        else
                        {
                            prevTrapAction = trapAction;
                            if (trapAction == TrapActionType.Tilt)
                                lastFreeLanesKey = roadObject.RoadModel.FreeLanesKey();
                            break;
                        }

                        id = pathNode.GetEffectiveId();
                        roadObject = Environment.IdToPool[id].Peek();
                    }

                    sequenceBuffer[sequenceLength] = id;
                    // Only road pieces add turn, and the window is checked again after every node.
                    if (roadObject.RoadModel)
                        finalSequenceAngle += roadObject.RoadModel.ExitAngle - roadObject.RoadModel.EnterAngle;
                    outOfAngleWindow = finalSequenceAngle < exitAngleFrom || finalSequenceAngle > exitAngleTo;
                }

                // Accept only when the whole segment was walked without leaving the window;
                // otherwise draw another segment.
                if (!outOfAngleWindow && finalSequenceAngle >= exitAngleFrom && finalSequenceAngle <= exitAngleTo)
                    break;
            }
            return sequenceLength;
        }

        /// <summary>
        /// Places lights along a walled road. The static counter advances once per spline segment,
        /// and segments landing on slot 0 or 6 of 12 get a light on one side or the other, so sides
        /// alternate every six segments across pieces. skip counts light slots to omit, and a light
        /// is also dropped within 1.5 horizontal units of a wall decoration anchor.
        /// </summary>
        private void CreateLightsByRoad(PoolObject roadObject, int skip)
        {
            if (Environment.LightIndexes.Length == 0 || roadObject.RoadModel.NoWalls)
                return;

            RoadModel roadModel = roadObject.RoadModel;
            Transform mt = roadModel.transform;

            // The static index may have been drawn for an environment with more light types, so it
            // is clamped to this environment's range.
            lightPointerIndex = Mathf.Clamp(lightPointerIndex, 0, Environment.LightIndexes.Length - 1);

            PoolArrayStack<PoolObject> lightPool = model.LightPool[Environment.LightIndexes[lightPointerIndex]];

            bool hasLight = false;
            for (int i = 0; i < roadModel.SplinePositions.Length - 1; ++i)
            {
                int slot = lightsByRoadCounter++ % 12;
                switch (slot)
                {
                    case 0:
                    case 6:
                        if (skip-- > 0) continue;

                        Vector3 sp = mt.TransformPoint(roadModel.SplinePositions[i]);
                        Vector3 ep = mt.TransformPoint(roadModel.SplinePositions[i + 1]);

                        // Horizontal normal of the segment: slot 0 places its light on the
                        // negative side and slot 6 on the positive side.
                        Vector3 normal = Vector3.Cross(ep - sp, Vector3.down).normalized;
                        Vector3 center = Vector3.Lerp(sp, ep, 0.5f);
                        Vector3 lightPosition = slot == 0 ? center - normal * LightRoadOffset : center + normal * LightRoadOffset;

                        bool nearWallDecoration = false;
                        foreach (var item in roadModel.WallDecorations)
                        {
                            if (Vector3.Distance(FlatY(item.position), FlatY(lightPosition)) <= 1.5f)
                            {
                                nearWallDecoration = true;
                                break;
                            }
                        }

                        if (nearWallDecoration)
                        {
                            continue;
                        }

                        PoolObject light = lightPool.Pop();
                        // The light faces the segment midpoint and is parented to the road piece.
                        light.Activate(lightPosition, Quaternion.LookRotation((center - lightPosition)).eulerAngles, roadObject.Transform);
                        roadModel.Children.Add(light);
                        hasLight = true;
                        break;
                }
            }
            // A road without its own light gets a 30% tint toward the environment color if at
            // least one light was placed, and white otherwise.
            if (!roadModel.OwnLight)
            {
                roadModel.LightColor = hasLight ? Color.Lerp(Color.white, Environment.LightColors[lightPointerIndex], 0.3f) : Color.white;
                roadModel.HasLight = hasLight;
            }
        }
       
        /// <summary>
        /// One wall decoration type, drawn at random per road, is placed at every WallDecorations
        /// anchor. Each decoration faces across the road: anchors with negative local x face local
        /// right, and the others face local left.
        /// </summary>
        private void CreateDecorationsOnWalls(RoadModel road)
        {
            if (Environment.WallDecorationPool.Length == 0 || road.NoWalls)
                return;

            PoolArrayStack<PoolObject> pool = Environment.WallDecorationPool[Random.Range(0, Environment.WallDecorationPool.Length)];
            Transform mt = road.transform;

            for (int i = 0; i < road.WallDecorations.Length; ++i)
            {
                PoolObject decoration = pool.Pop();
                Vector3 position = road.WallDecorations[i].position;
                decoration.Activate(position, Vector3.zero, mt); 

                Vector3 originPos = road.WallDecorations[i].localPosition;
                Vector3 dir = originPos.x < 0 ? Vector3.right : Vector3.left;
                decoration.Transform.rotation = Quaternion.LookRotation(mt.TransformDirection(dir));

                road.Children.Add(decoration);
            }
        }
     
        /// <summary>
        /// Each spline segment after the first skip segments has a 15% chance of one random
        /// decoration near its midpoint, with a random yaw. Here skip counts segments, whereas for
        /// lights it counts light slots.
        /// </summary>
        private void CreateDecorationsOnRoad(RoadModel road, int skip)
        {
            if (Environment.RoadDecorationPool.Length == 0 || road.NoDecorations)
                return;
            
            Transform mt = road.transform;

            for(int i=0; i<road.SplinePositions.Length-1; ++i)
            {
                if (skip-- > 0)
                    continue;

                if (Random.value > 0.15f)
                    continue;

                Vector3 sp = mt.TransformPoint(road.SplinePositions[i]);
                Vector3 ep = mt.TransformPoint(road.SplinePositions[i+1]);

                Vector3 normal = Vector3.Cross(ep - sp, Vector3.down).normalized;
                Vector3 center = Vector3.Lerp(sp, ep, 0.5f);

				PoolObject decoration = Environment.RoadDecorationPool[Random.Range(0, Environment.RoadDecorationPool.Length)].Pop();

				// The offset along the normal spans -1 to 1 units; for example, a value of 0.75
				// gives +0.5.
				Vector3 position = center + normal * 2 * (Random.value - 0.5f);
				decoration.Activate(position, new Vector3(0, Random.Range(0f, 359f)), road.transform);
				road.Children.Add(decoration);
            }
        }

        /// <summary>
        /// Places one decoration at a random point on the diagonal between the crossroads' world
        /// min and max points. It is parented to the crossroads but recorded in the entering road's
        /// Children, so BackTree must be set before this runs.
        /// </summary>
        private void CreateDecorationsOnRoad(CrossroadsModel crossroads)
        {
            if (Environment.RoadDecorationPool.Length == 0)
                return;

            Vector3 min = crossroads.GetWorldMinPoint();
            Vector3 max = crossroads.GetWorldMaxPoint();
            Vector3 point = Vector3.Lerp(min, max, Random.value);

            PoolObject decoration = Environment.RoadDecorationPool[Random.Range(0, Environment.RoadDecorationPool.Length)].Pop();
            decoration.Activate(point, new Vector3(0, Random.Range(0f, 359f)), crossroads.transform);
            crossroads.BackTree.RoadModel.Children.Add(decoration);
        }

        /// <summary>
        /// Follows ForwardTree from a road piece until the next element is missing or is not a
        /// road, and returns the last road reached. The starting piece must be a road.
        /// </summary>
        private static PoolObject GetLastRoad(PoolObject roadObject)
        {
            PoolObject traverse = roadObject;
            if (!traverse.RoadModel)
                throw new Exception("can't get last road starting from crossroads");

            while (traverse.RoadModel.ForwardTree != null && traverse.RoadModel.ForwardTree.RoadModel)
            {
                traverse = traverse.RoadModel.ForwardTree;
            }

            return traverse;
        }

        private static Vector3 FlatY(Vector3 v)
        {
            return new Vector3(v.x, 0, v.z);
        }

        #region Tutorial

        /// <summary>
        /// Only tutorial strategies track tutorial progress.
        /// </summary>
        private void UpdateTutorial()
        {
            if (IsTutorial)
                UpdateRoadTutorial(SerializationHelper.PlayerModel);
        }

        /// <summary>
        /// Marks tutorials complete from the controller's action counters: RoadJump after 3
        /// actions; RoadTurn, RoadSlide, RoadTap and RoadTilt after 2; RoadDoubleTap after 1. It
        /// then selects the first incomplete tutorial in that order as currentTutorial.
        /// </summary>
        private void UpdateRoadTutorial(PlayerModel playerModel)
        {
            PlayerController controller = MainModel.Instance.PlayerController;
            Dictionary<TutorialType, int> actions = controller.TutorialActions;
            
            int action;

            if (actions.TryGetValue(TutorialType.RoadJump, out action))
                if (action >= 3)
                    playerModel.CompletedTutorials[TutorialType.RoadJump] = true;

            if (actions.TryGetValue(TutorialType.RoadTurn, out action))
                if (action >= 2)
                    playerModel.CompletedTutorials[TutorialType.RoadTurn] = true;

            if (actions.TryGetValue(TutorialType.RoadSlide, out action))
                if (action >= 2)
                    playerModel.CompletedTutorials[TutorialType.RoadSlide] = true;

            if (actions.TryGetValue(TutorialType.RoadTap, out action))
                if (action >= 2)
                    playerModel.CompletedTutorials[TutorialType.RoadTap] = true;

            if (actions.TryGetValue(TutorialType.RoadTilt, out action))
                if (action >= 2)
                    playerModel.CompletedTutorials[TutorialType.RoadTilt] = true;

            // Read before the counter may be reset below, so the deactivation check uses the value
            // from before this update. A missing key leaves it at 0.
            int roadDoubleTapAction;

            if (actions.TryGetValue(TutorialType.RoadDoubleTap, out roadDoubleTapAction))
                if (roadDoubleTapAction >= 1)
                    playerModel.CompletedTutorials[TutorialType.RoadDoubleTap] = true;

            if (!playerModel.IsTutorialCompleted(TutorialType.RoadJump))
                currentTutorial = TutorialType.RoadJump;
            else if (!playerModel.IsTutorialCompleted(TutorialType.RoadTurn))
                currentTutorial = TutorialType.RoadTurn;
            else if (!playerModel.IsTutorialCompleted(TutorialType.RoadSlide))
                currentTutorial = TutorialType.RoadSlide;
            else if (!playerModel.IsTutorialCompleted(TutorialType.RoadTap))
                currentTutorial = TutorialType.RoadTap;
            else if (!playerModel.IsTutorialCompleted(TutorialType.RoadTilt))
                currentTutorial = TutorialType.RoadTilt;
            else if (currentTutorial != TutorialType.RoadDoubleTap)
            {
                currentTutorial = TutorialType.RoadDoubleTap;
                actions[TutorialType.RoadDoubleTap] = 0;
            }

            // Hides the double-tap tutorial item if a double tap had already been counted before
            // this update.
            if (currentTutorial == TutorialType.RoadDoubleTap && roadDoubleTapAction > 0)
                controller.TutorialMenuBinding.MapItems[TutorialKey.RoadDoubleTap].Deactivate(false);

            // Each road built during the RoadTilt tutorial counts as one RoadTilt action, so it
            // completes after two builds.
            if (currentTutorial == TutorialType.RoadTilt)
                controller.IncrementTutorialAction(TutorialType.RoadTilt);
        }

        /// <summary>
        /// Only during the RoadDoubleTap tutorial, and until a double tap is counted, this refills
        /// the player's energy to the controller maximum and shows the double-tap tutorial item.
        /// </summary>
        public void OnSwitchToRoad()
        {
            if (currentTutorial != TutorialType.RoadDoubleTap)
                return;

            PlayerController controller = MainModel.Instance.PlayerController;
            Dictionary<TutorialType, int> actions = controller.TutorialActions;
            int action;
            if (actions.TryGetValue(TutorialType.RoadDoubleTap, out action))
                if (action > 0)
                    return;

            SerializationHelper.PlayerModel.Game.Energy = controller.MaxEnergy;
            controller.TutorialMenuBinding.MapItems[TutorialKey.RoadDoubleTap].Activate();
        }

        /// <summary>
        /// Maps each road tutorial to a fixed index in Segments, so a tutorial strategy needs at
        /// least six segments in this order. None throws.
        /// </summary>
        private int TutorialSegmentIndex()
        {
            switch (currentTutorial)
            {
                case TutorialType.RoadJump:
                    return 0;
                case TutorialType.RoadTurn:
                    return 1;
                case TutorialType.RoadSlide:
                    return 2;
                case TutorialType.RoadTap:
                    return 3;
                case TutorialType.RoadTilt:
                    return 4;
                case TutorialType.RoadDoubleTap:
                    return 5;
                default:
                    throw new Exception("can't get segment for tutorial " + currentTutorial);
            }
        }

        /// <summary>
        /// Cached once per path. StartPath clears it, and the first call then stores whether this
        /// strategy is a tutorial or the player still has incomplete tutorials for PathType.
        /// </summary>
        private bool? cachedIsInsideTutorial;
        public bool IsInsideTutorial()
        {
            return this.cachedIsInsideTutorial ?? (cachedIsInsideTutorial = (IsTutorial || SerializationHelper.PlayerModel.HasIncompletedTutorials(PathType))).Value;
        }
        #endregion
    }
}
