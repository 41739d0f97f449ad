/// <summary>Board enums. The numeric values are the digits of the level tokens.</summary>
public enum GameMode { Classic, Colors }

/// <summary>Shapes, open sides before any turn: Straight left+right, Curve left+bottom, Cross left+bottom+right, End left, Plus all four.</summary>
public enum SlotType { Empty, Straight, Curve, Cross, End, Plus }

public enum SlotSpType { Empty = 0, Start = 1, End = 2 }

/// <summary>Indexes BtnSlot3D.targetsMat.</summary>
public enum SlotTargetColor { None, Rouge, Bleu, Jaune, Violet, Vert, Orange, Blanc }

/// <summary>Sides, in the order of the slots' walls, holes and path images.</summary>
public enum Dir { Top, Left, Bottom, Right }
