// Part of the Unity stand-in: the tests may read the stand-in's kept state (what was drawn, heard or set) directly.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]
