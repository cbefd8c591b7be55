namespace SoundTimeLinePlayer
{
    /// <summary>
    /// One line of a story: its voice, its caption, and the animation a role plays with it.
    /// </summary>
    [System.Serializable]
    public class TimeLineData
    {
        /// <summary>
        /// Resources path of the voice.
        /// </summary>
        public string voice;

        public string text;

        /// <summary>
        /// Index of the role in the story's roles; -1 is the main skeleton.
        /// </summary>
        public int role = -1;

        public string animation;

        /// <summary>
        /// After this line the story waits for StartNextDialogue or a touch.
        /// </summary>
        public bool interaction;
    }
}
