namespace kG {
    /// <summary>
    /// A licence tier of the program: which features and plugins it allows, and the licence it was unlocked by.
    /// </summary>
    public interface gJ0 {
        string Name { get; }
        string QvArticleNo { get; }
        W7r DBxr();
        void iBxy(W7r license);
        bool tBxI(string pluginName);
        bool tBxI(Feature module);
        bool fBxf(Feature module);

        /// <summary>
        /// Whether everything the module asks for is allowed: None asks for nothing.
        /// </summary>
        bool AllowedAll(Feature module) => module == Feature.None || tBxI(module);
    }
}
