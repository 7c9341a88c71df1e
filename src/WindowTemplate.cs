/*
 * Serializable set of window settings. SWEventTrigger uses it for a tutorial window's headline,
 * text, tracking event and close action.
 */
using System;

    
    [Serializable]
    public class WindowTemplate
    {
        public WindowType windowType;
        public string headline;
        public string description;
        public string trackingEvent;
        public WindowActionType actionOnWindowClose;
    }
