// Plays Revit's part: builds a small model with the stand-in of Revit's API, starts the add-in,
// runs its command twice on the active view and shuts the add-in down. The crop service is found
// through the CROP_SERVICE_URL setting.
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InteriorElevation;
using InteriorElevation.Example;
using System;
using System.Linq;

var doc = Model.Build();
var app = new App();
app.OnStartup(new UIControlledApplication());
var commandData = new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = new UIDocument { Document = doc } } };
for (int run = 1; run <= 2; run++)
{
    string message = null;
    var result = new CropViewCommand().Execute(commandData, ref message, new ElementSet());
    Console.WriteLine($"Run {run}: {result} {message}");
    foreach (var loop in doc.ActiveView.GetCropRegionShapeManager().GetCropShape())
    {
        Console.WriteLine("  crop: " + string.Join(" ", loop.Select(c => c.GetEndPoint(0)).Select(p => $"({p.X}, {p.Y}, {p.Z})")));
    }
}
app.OnShutdown(new UIControlledApplication());
