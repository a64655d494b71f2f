using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Avail.Tests")]
