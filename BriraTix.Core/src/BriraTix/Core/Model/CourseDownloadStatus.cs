/*
 * Immutable progress snapshot: the constructor sets a downloaded count, a total count, a double
 * progress value for the current course and a downloading flag, each exposed as a get-only
 * property.
 */
namespace BriraTix.Core.Model;

public class CourseDownloadStatus
{
  public CourseDownloadStatus(int downloadedCount, int totalCount, double currentCourseProgress, bool isDownloading)
  {
    DownloadedCount = downloadedCount;
    TotalCount = totalCount;
    CurrentCourseProgress = currentCourseProgress;
    IsDownloading = isDownloading;
  }

  public int DownloadedCount { get; }

  public int TotalCount { get; }

  public double CurrentCourseProgress { get; }

  public bool IsDownloading { get; }
}
