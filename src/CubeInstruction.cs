public enum CubeInstruction { None = 0, Up, Down, Right, Left, Jump, Rewind, Uturn }
