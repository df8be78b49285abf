using System;
using System.Collections.Generic;

namespace Evrofen.Elements
{
    /// <summary>
    /// Serializable holder for the clip (an index into the animator controller's clips) and the named
    /// frames at which animation events are added.
    /// </summary>
    [Serializable]
    public class AnimationEventDefinition : IWrapperData
    {
        public int ClipIndex;
        public List<FrameEvent> FrameEvents = new List<FrameEvent>();

        /// <summary>
        /// A frame number of the clip and the name of the output point it fires.
        /// </summary>
        [Serializable]
        public class FrameEvent
        {
            public string Name;
            public int Frame;
        }

        public KeyValuePair<string, string> GetInfo()
        {
            return new KeyValuePair<string, string>("Clip", ClipIndex.ToString());
        }
    }
}
