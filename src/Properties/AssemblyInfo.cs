using BRATEVEL.Assembly;

// Shown by the About box. Company, product and version come from the project file.
[assembly: AssemblyPartNumber("LWM-001")]
[assembly: AssemblyAppBuildDate("2026-12-13")]
