public enum LevelEditorTool { DefaultCube, FallingCube, EndCube, Teleport, Delete }
