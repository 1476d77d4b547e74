// Stand-in for Unity's engine-side access: the start content (Assembly-CSharp), the player and the tests reach the loader's internals.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Assembly-CSharp")]
[assembly: InternalsVisibleTo("UnityPlayer")]
[assembly: InternalsVisibleTo("Siphonophore.Tests")]
