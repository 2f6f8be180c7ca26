/*
 * Describes one product version with name, article number, settable state and limits, and answers
 * feature checks by enum or string.
 */
namespace kG
{
    public interface IVersion
    {
        string Name { get; }

        string QvArticleNo { get; }
        kG.W7r State { get; set; }

        string Description { get; }
        bool IsAllowed(string feature);
        bool IsAllowed(kG.Feature feature);

        bool HasFeature(kG.Feature feature);


        int MaxCountDbs { get; }

        int Level { get; }

        int SortOrder { get; }
    }
}
