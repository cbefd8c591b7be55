/// <summary>
/// Names of the pause and resume events.
/// </summary>
public static class Director
{
    public static string EVENT_PAUSE = "event_pause";
    public static string EVENT_RESUME = "event_resume";
}
