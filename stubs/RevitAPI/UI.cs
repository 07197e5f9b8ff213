// Stand-in for Revit's API (RevitAPIUI: Autodesk.Revit.UI and Autodesk.Revit.Attributes): the
// host's side of an add-in's start and of a command.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Lacks Revit's Cancelled value.
    /// </summary>
    public enum Result { Failed = -1, Succeeded = 0 }

    public class UIControlledApplication { }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public Document Document { get; set; }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        /// <summary>
        /// Ignores the mode, which Revit's attribute keeps in its Mode property.
        /// </summary>
        public TransactionAttribute(TransactionMode mode) { }
    }
}
