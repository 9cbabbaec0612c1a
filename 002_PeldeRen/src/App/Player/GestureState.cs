namespace App.Player
{
    /// <summary>
    /// What a touch on the player is taken for.
    /// </summary>
    internal enum GestureState
    {
        None,
        Undetermined,
        Tap,
        DoubleTap,
        SeekForward,
        SeekBackward,
        VolumeUp,
        VolumeDown,
        CommentInput,
        Ignored
    }
}
