/*
 * Deactivation contract, a fixture filter for catch areas, and a three-ball chaining predicate.
 */
using BefuddledBears.Puzzle.PhysicsObjects;

namespace BefuddledBears.Puzzle.Stage
{
    interface IDeactivatable
    {
        void Deactivate();
    }

    delegate bool CatchAreaFilter(FarseerPhysics.Dynamics.Fixture fixture);
    delegate bool BallChainingPredicate(BallScoring origin, BallScoring chained, BallScoring contact);
}
