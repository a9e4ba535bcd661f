// The stage prefabs: Prefabs/Stage/Stage_N for every career stage, Stage_Mini_N, Multi_N, and the
// broken pieces of rings and bonus targets. Targets stand on the goal line (z = 20) facing the
// player, so a straight swipe that ends on a target's centre scores and a wide one misses.
using System.Collections.Generic;
using UnityEngine;
using static Host.Build;

namespace Host
{
    static partial class Scenes
    {
        /// <summary>
        /// Every target stands at this z; the keeper, the ring and the bonus target sit just in
        /// front of it, at lower z, toward the player, who starts at z = 0.
        /// </summary>
        const float GoalLine = 20f;

        static void RegisterStages()
        {
            for (int n = 0; n < 30; n++)
            {
                // A C# for loop shares one variable across passes, so each delegate captures its
                // own copy; without it, every builder would see n = 30, and the same holds for the
                // loop of five below.
                int index = n;
                Engine.RegisterPrefab("Prefabs/Stage/Stage_" + index, () => CareerStage(index));
            }
            for (int n = 0; n < 5; n++)
            {
                int index = n;
                // Mini stage k has one target at x = -2 + k, y = 1 + 0.2k, so Stage_Mini_3 puts it
                // at (1, 1.6, 20).
                Engine.RegisterPrefab("Prefabs/Stage/Stage_Mini_" + index, () => Stage("Stage_Mini_" + index, new Vector3(0, 0, 0), root =>
                    new[] { BigTarget(root, "Target", new Vector3(-2f + index, 1f + 0.2f * index, GoalLine)) }));
                // The five Multi prefabs differ only in their names, with the player at x = -1.5
                // and the rival, from Stage, at x = 1.5.
                Engine.RegisterPrefab("Prefabs/Stage/Multi_" + index, () => Stage("Multi_" + index, new Vector3(-1.5f, 0, 0), root =>
                    new[]
                    {
                        BigTarget(root, "TargetLeft", new Vector3(-3f, 1.5f, GoalLine)),
                        BigTarget(root, "TargetCentre", new Vector3(0, 1f, GoalLine)),
                        BigTarget(root, "TargetRight", new Vector3(3f, 1.5f, GoalLine))
                    }));
            }
            Engine.RegisterPrefab("Prefabs/Objects/TunnelTarget_Break", () => Pieces("TunnelTarget_Break"));
            Engine.RegisterPrefab("Prefabs/Objects/BonusTarget_Break", () => Pieces("BonusTarget_Break"));
        }

        static GameObject Stage(string name, Vector3 playerPosition, System.Func<GameObject, GameObject[]> targets)
        {
            GameObject root = Go(name);
            StageController stage = root.Add<StageController>();
            stage.playerPosition = Go("PlayerPosition", root, true, playerPosition).transform;
            stage.rivalPlayerPosition = Go("RivalPlayerPosition", root, true, new Vector3(1.5f, 0, 0)).transform;
            // The keeper stands half a unit in front of the goal line, at z = 19.5.
            stage.goalKeeper = Go("GoalKeeper", root, true, new Vector3(0, 0, GoalLine - 0.5f)).transform;
            // The targets delegate runs after the positions are made and gets the root, so every
            // target is built as the stage's child, and targetObjects keeps the order of the array
            // it returns.
            stage.targetObjects = targets(root);
            return root;
        }

        /// <summary>
        /// Three targets; every fifth stage has a basket in the middle, odd stages from 10 on move
        /// their left target, stages 11 and 21 make the player walk (the move limit), stages 22 on
        /// put a ring before the right target, and some stages have a bonus target.
        /// </summary>
        static GameObject CareerStage(int n)
        {
            return Stage("Stage_" + n, Vector3.zero, root =>
            {
                // The side targets' height cycles through 1, 1.3 and 1.6 with n % 3, so stage 5
                // puts them at 1.6 while the centre stays at 1.
                float height = 1f + 0.3f * (n % 3);
                List<GameObject> targets = new List<GameObject>();
                targets.Add(BigTarget(root, "TargetLeft", new Vector3(-3f, height, GoalLine)));
                // n % 5 == 4 picks stages 4, 9, 14, 19, 24 and 29 for the basket.
                targets.Add(n % 5 == 4 ? BasketTarget(root, "Basket", new Vector3(0, 1f, GoalLine)) : BigTarget(root, "TargetCentre", new Vector3(0, 1f, GoalLine)));
                targets.Add(BigTarget(root, "TargetRight", new Vector3(3f, height, GoalLine)));

                // This holds for stages 11, 13 and on up to 29, where the left target slides along
                // a one-unit x offset at speed 1.
                if (n >= 10 && n % 2 == 1)
                {
                    MoveTargetController moving = targets[0].GetComponent<MoveTargetController>();
                    moving.moveOffset = new Vector3(1f, 0, 0);
                    moving.moveSpeed = 1f;
                }
                // On these two stages every target gets the same walk, from z = -2 to z = 2 at
                // speed 0.5; neither is a basket stage, since 11 % 5 and 21 % 5 are both 1.
                if (n == 11 || n == 21)
                {
                    Transform start = Go("PlayerStart", root, true, new Vector3(0, 0, -2f)).transform;
                    Transform end = Go("PlayerEnd", root, true, new Vector3(0, 0, 2f)).transform;
                    foreach (GameObject t in targets)
                    {
                        TargetController target = t.GetComponent<TargetController>();
                        target.playerMoveSpeed = 0.5f;
                        target.playerStartPosition = start;
                        target.playerEndPosition = end;
                    }
                }
                // From stage 22 on, the right target gets one ring at its own x and height, 0.8 in
                // front of the goal line, which a shot at that target meets first.
                if (n >= 22)
                    targets[2].GetComponent<MoveTargetController>().tunnels = new[] { Ring(root, new Vector3(3f, height, GoalLine - 0.8f)) };

                // Stage 7 gives gold, 12 dia, 17 a ball, and 9, 19 and 24 time; any other stage
                // has no bonus.
                AddEventType? bonus = n == 7 ? AddEventType.Gold : n == 12 ? AddEventType.Dia : n == 17 ? AddEventType.Ball
                    : (n == 9 || n == 19 || n == 24) ? AddEventType.Time : (AddEventType?)null;
                // The bonus target is not added to targets, so it stays out of targetObjects;
                // stage 24 therefore has a basket, a ring and a time bonus together.
                if (bonus.HasValue) BonusTarget(root, bonus.Value, new Vector3(-5f, 2.5f, GoalLine - 0.5f));
                return targets.ToArray();
            });
        }

        /// <summary>A round target of three zones one behind the other: the small centre in front (30 points), then 20, then 10.</summary>
        static GameObject BigTarget(GameObject root, string name, Vector3 position)
        {
            GameObject go = Go(name, root, true, position);
            BigTargetController target = go.Add<BigTargetController>();
            target.targetCenter = Go("Center", go).transform;
            target.moveLineObject = Go("MoveLine", go);
            target.bigTargetPoints = Many(3, i =>
            {
                // Zone i sits at z offset 0.2 - 0.1i with side 2.4 - 0.8i, so zone 2, 0.8 wide, is
                // frontmost. A ball one unit off centre in x misses zones 2 and 1, with
                // half-widths 0.4 and 0.8, and meets only zone 0.
                GameObject zone = Go(i.ToString(), go, true, new Vector3(0, 0, 0.2f - i * 0.1f));
                float size = 2.4f - i * 0.8f;
                zone.Add<BoxCollider>(c => { c.isTrigger = true; c.size = new Vector3(size, size, 0.1f); });
                // Every zone's EventController points at the target object, the one holding the
                // BigTargetController.
                zone.Add<EventController>(e => e.eventListener = go);
                Mesh(zone);
                zone.Add<BlickEmissionController>();
                return zone;
            });
            return go;
        }

        static GameObject BasketTarget(GameObject root, string name, Vector3 position)
        {
            GameObject go = Go(name, root, true, position);
            BasketTargetController basket = go.Add<BasketTargetController>();
            basket.targetCenter = Go("Center", go).transform;
            basket.basketPoint = Points.P30;
            basket.alretMinPoint = Points.P30;
            basket.explosionEffect = Go("Explosion", go, false);
            basket.pointPanel = Go("PointPanel", go);
            // One child per Points value below Size is made under PointPanel, named after that
            // value.
            basket.pointPanels = Many((int)Points.Size, i => Go(((Points)i).ToString(), basket.pointPanel));
            GameObject hole = Go("Hole", go);
            hole.Add<BoxCollider>(c => { c.isTrigger = true; c.size = new Vector3(1.2f, 1.2f, 0.4f); });
            hole.Add<EventController>(e => e.eventListener = go);
            return go;
        }

        static TunnelController Ring(GameObject root, Vector3 position)
        {
            GameObject go = Go("Ring", root, true, position);
            TunnelController ring = go.Add<TunnelController>();
            ring.ringMaterial = Go("RingOuter", go);
            Mesh(ring.ringMaterial);
            ring.ringInnerMaterial = Go("RingInner", go);
            Mesh(ring.ringInnerMaterial);
            ring.moveTime = -1f;
            ring.addBreakForce = new Vector3(1f, 2f, 3f);
            GameObject hole = Go("RingHole", go);
            // The ring hole is a 2 by 2 trigger centred on the right target's x and height.
            hole.Add<BoxCollider>(c => { c.isTrigger = true; c.size = new Vector3(2f, 2f, 0.1f); });
            hole.Add<EventController>(e => e.eventListener = go);
            return ring;
        }

        static void BonusTarget(GameObject root, AddEventType type, Vector3 position)
        {
            GameObject go = Go("Bonus_" + type, root, true, position);
            GetAddEventTarget bonus = go.Add<GetAddEventTarget>();
            bonus.type = type;
            bonus.targetImage = Go("Image", go);
            Mesh(bonus.targetImage);
            GameObject box = Go("BonusBox", go);
            box.Add<BoxCollider>(c => { c.isTrigger = true; c.size = new Vector3(1.2f, 1.2f, 1.2f); });
            box.Add<EventController>(e => e.eventListener = go);
        }

        static GameObject Pieces(string name)
        {
            GameObject go = Go(name);
            go.Add<AutoDestroyObject>(a => a.delayTime = 3f);
            for (int i = 0; i < 4; i++)
            {
                // Piece i goes to a corner at ±0.3: i = 0 at (-0.3, -0.3), 1 at (0.3, -0.3), 2 at
                // (-0.3, 0.3) and 3 at (0.3, 0.3), each with its own Rigidbody.
                GameObject piece = Go("Piece" + i, go, true, new Vector3(i % 2 == 0 ? -0.3f : 0.3f, i < 2 ? -0.3f : 0.3f, 0));
                piece.Add<Rigidbody>();
                Mesh(piece);
            }
            return go;
        }
    }
}
