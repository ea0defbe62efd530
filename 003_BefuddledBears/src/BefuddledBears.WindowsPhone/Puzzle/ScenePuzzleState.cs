namespace BefuddledBears.Puzzle
{
    // state flag for the scene
    enum ScenePuzzleState { Startup, Play, Results, Pause, Exit }
}
