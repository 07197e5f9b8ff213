using Autodesk.Revit.UI;

namespace InteriorElevation
{
    /// <summary>
    /// The add-in's start in Revit. Its settings go into every view record.
    /// </summary>
    public class App : IExternalApplication
    {
        public static bool HideCasework { get; set; } = false;
        public static bool ConsiderLinkedElements { get; set; } = false;
        public static string VersionString { get; set; } = typeof(App).Assembly.GetName().Version.ToString();

        public Result OnStartup(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            CropService.s_instance?.Dispose();
            return Result.Succeeded;
        }
    }
}
