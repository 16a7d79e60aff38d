// Part of the third-party stand-ins: the tests may read the stand-ins' kept state directly.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]
