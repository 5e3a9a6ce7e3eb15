/*
 * Data-free EventArgs types that mark the stages of a game round: appearance, tutorial shown and
 * hidden, ready and go displays, ready, start, retry, completion and game over. None of them
 * carries fields, so a handler can tell them apart only by type.
 */
using System;


public class GameAppearEventArgs : EventArgs
{
    public GameAppearEventArgs()
    {

    }
}

public class DisplayTutorialEventArgs : EventArgs
{
    public DisplayTutorialEventArgs()
    {

    }
}

public class HideTutorialEventArgs : EventArgs
{
    public HideTutorialEventArgs()
    {

    }
}

public class DisplayReadyEventArgs : EventArgs
{
    public DisplayReadyEventArgs()
    {

    }
}


public class DisplayGoEventArgs : EventArgs
{
    public DisplayGoEventArgs()
    {

    }
}




public class GameReadyEventArgs : EventArgs
{
    public GameReadyEventArgs()
    {

    }
}

public class GameStartedEventArgs : EventArgs
{
    public GameStartedEventArgs()
    {

    }
}

public class GameRetryEventArgs : EventArgs
{
    public GameRetryEventArgs()
    {

    }
}

public class GameCompletedEventArgs : EventArgs
{
    public GameCompletedEventArgs()
    {

    }
}

public class GameOverEventArgs : EventArgs
{
    public GameOverEventArgs()
    {

    }
}
