// Stand-in for the Segment.Analytics.CSharp package (not served here); written from the app's calls.
// The app only imports this namespace (`using Segment.Analytics.Utilities;`) and uses nothing from it.
namespace Segment.Analytics.Utilities;

/// <summary>Placeholder so the namespace exists.</summary>
public static class SegmentUtilities
{
}
