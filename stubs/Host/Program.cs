// Stands in for the CAD host program: reads key-ins from standard input, one a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Bentley.Interop.MicroStationDGN;
using Bentley.MstnPlatformNET;
using Bentley.MstnPlatformNET.InteropServices;

var keyins = new List<(string Keyin, string Function, Assembly AddIn)>();
var model = Utilities.ComApp.ActiveModelReference;
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.StartsWith("mdl load ", StringComparison.OrdinalIgnoreCase))
    {
        // Loads the add-in from this folder, makes it as the host does and reads its key-in table.
        var words = line.Substring(9).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, words[0] + ".dll"));
        var addIn = Activator.CreateInstance(assembly.GetTypes().First(t => t.IsSubclassOf(typeof(AddIn))),
            BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero }, null);
        typeof(AddIn).GetMethod("Run", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(addIn, new object[] { words.Skip(1).ToArray() });
        var table = assembly.GetManifestResourceNames().First(n => n.EndsWith("commands.xml"));
        foreach (var handler in XDocument.Load(assembly.GetManifestResourceStream(table)).Descendants("KeyinHandler"))
            keyins.Add(((string)handler.Attribute("Keyin"), (string)handler.Attribute("Function"), assembly));
        continue;
    }

    var match = keyins.FirstOrDefault(k => line.StartsWith(k.Keyin, StringComparison.OrdinalIgnoreCase));
    if (match.Keyin == null)
    {
        Console.WriteLine($"Unknown key-in: {line}");
        continue;
    }

    // Runs the key-in's function with the rest of the line, then prints what it added.
    var before = model.Elements.Count;
    var dot = match.Function.LastIndexOf('.');
    match.AddIn.GetType(match.Function.Substring(0, dot)).GetMethod(match.Function.Substring(dot + 1))
        .Invoke(null, new object[] { line.Substring(match.Keyin.Length).Trim() });
    foreach (var element in model.Elements.Skip(before))
        Print(element, "");
}

static void Print(Element element, string indent)
{
    if (element is CellElement cell)
    {
        Console.WriteLine($"{indent}cell holding {cell.Elements.Count} element(s)");
        foreach (var child in cell.Elements)
            Print(child, indent + "  ");
        return;
    }

    Console.WriteLine($"{indent}mesh of {element.Points.Length} points and {element.Faces.Length} faces");
    foreach (var point in element.Points)
        Console.WriteLine($"{indent}  point {string.Join(" ", point)}");
    foreach (var face in element.Faces)
        Console.WriteLine($"{indent}  face {string.Join(" ", face)}");
}
