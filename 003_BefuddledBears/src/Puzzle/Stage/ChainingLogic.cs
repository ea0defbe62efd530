/*
 * Finds the group of same-coloured balls linked to an origin through physics contacts, up to a hop
 * limit. It runs a depth-first search over a static stack and visited set. Each popped ball that
 * is a BallScoring, the origin included, is appended to the caller's list. The visited set is
 * cleared at the end, and because this state is static, calls must not overlap.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.PhysicsObjects;
using Dalvaria.Utils;

namespace BefuddledBears.Puzzle.Stage
{
    /// <summary>
    /// Pairs a ball with its hop count from the origin.
    /// </summary>
    struct BallChainingSearch
    {
        public IBallChainable Ball;
        public int Depth;

        public BallChainingSearch(IBallChainable ball, int depth)
        {
            this.Ball = ball;
            this.Depth = depth;
        }
    }

    static class ChainingLogic
    {
        static Set<IBallChainable> chainedBalls = new Set<IBallChainable>();
        static Stack<BallChainingSearch> searchStack = new Stack<BallChainingSearch>();

        public static void FigureChainedBalls(IBallChainable origin, int depthLimit, float toleranceRadius, List<BallScoring> chainedList)
        {
            if (origin == null) { return; }

            searchStack.Push(new BallChainingSearch(origin, 0));
            chainedBalls.Add(origin);
            float toleranceSquared = toleranceRadius * toleranceRadius;

            while (searchStack.Count > 0)
            {
                BallChainingSearch search = searchStack.Pop();
                IBallChainable ball = search.Ball;

                // Balls at depthLimit are listed but not expanded; a limit of 2 reaches neighbours
                // of neighbours, and a limit of 0 returns only the origin.
                if (search.Depth < depthLimit)
                {
                    for (FarseerPhysics.Dynamics.Contacts.ContactEdge contact = ball.Body.ContactList; contact != null; contact = contact.Next)
                    {
                        IBallChainable neighbor = contact.Other.UserData as IBallChainable;
                        if (neighbor != null && neighbor.Active && !chainedBalls.Contains(neighbor))
                        {
                            // Colour is compared with the ball the neighbour is reached from, not
                            // with the origin, and the two centres must also lie within
                            // toleranceRadius.
                            if (BallColorTools.IsMatching(ball.Color, neighbor.Color))
                            {
                                if ((ball.WorldPosition - neighbor.WorldPosition).LengthSquared() <= toleranceSquared)
                                {
                                    // Each ball is marked when pushed, so a ball reachable through
                                    // several contacts enters the stack only once.
                                    chainedBalls.Add(neighbor);
                                    searchStack.Push(new BallChainingSearch(neighbor, search.Depth + 1));
                                }
                            }
                        }
                    }
                }

                BallScoring scorer = ball as BallScoring;
                if (scorer != null) { chainedList.Add(scorer); }
            }

            chainedBalls.Clear();
        }
    }
}
