// Stand-in for the game engine: the start program and the tests read the screen through its internals.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GameHost")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]
