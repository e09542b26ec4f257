using System.Runtime.CompilerServices;

// The storage tests open the internal SQLite connection and run the migrations directly.
[assembly: InternalsVisibleTo("Tests")]
