namespace com.draritec.lib {

    /// <summary>
    /// Current quality level, 0 at start; PerformanceDisable components follow it.
    /// </summary>
    public static class Performance {

        private static int _quality;

        /// <summary>
        /// Setting a different value sends the PerformanceChanged event.
        /// </summary>
        public static int quality {
            get {
                return _quality;
            }
            set {
                if (value == _quality) { return; }
                _quality = value;
                Events.Send("PerformanceChanged");
            }
        }

    }       // class

}       // namespace
