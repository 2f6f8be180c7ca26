namespace kG {
    /// <summary>
    /// A command that a licence tier may allow or deny; qJp hands each new tier to all of them.
    /// </summary>
    public interface kJm {
        Feature Allowed { get; }
        void SetAllowed(gJ0 version);
    }
}
