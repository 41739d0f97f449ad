/*
 * Defines the playable grid sizes and game modes, plus serializable nested settings for choosing
 * what to generate. ModesToGenerate holds one SizesToGenerate per mode, and each of those holds
 * one SizesParams per grid size, with a generate flag and two level counters. Field initializers
 * fill in these defaults, so a new ModesToGenerate starts with every mode listed, each with sizes
 * 3x3 through 9x9 turned off at level 1.
 */
using UnityEngine;


/// <summary>
/// Numbering starts at 3, so each member's value is its grid side length: Size04x04 is 4, up to
/// Size10x10 at 10.
/// </summary>
public enum GameSize {
	Size03x03 = 3,
	Size04x04,
	Size05x05,
	Size06x06,
	Size07x07,
	Size08x08,
	Size09x09,
	Size10x10
}

public enum Modes {
	classic,
	classicLoop,
	colors,
	colorsLoop,
	colorsLoopMix,
	colorsMix
}

[System.Serializable]
public class SizesParams
{
	public GameSize gameSize;
	/// <summary>
	/// Defaults to false, so no size is marked for generation until it is changed.
	/// </summary>
	public bool NeedToGenerate = false;
	public int startToLevel=1;
	public int currentLevel=1;
}

[System.Serializable]
public class SizesToGenerate
{
	public Modes gameMode;
	/// <summary>
	/// Each SizesToGenerate gets its own seven-entry array, from Size03x03 to Size09x09, with both
	/// counters at 1; Size10x10 has no default entry.
	/// </summary>
	public SizesParams[] sizes = { new SizesParams 
                                   { gameSize = GameSize.Size03x03, 
                                    NeedToGenerate = false,
                                    startToLevel = 1,
                                    currentLevel = 1
									} , new SizesParams
										{ gameSize = GameSize.Size04x04, 
											NeedToGenerate = false,
											startToLevel = 1,
											currentLevel = 1
									}, new SizesParams
										{ gameSize = GameSize.Size05x05, 
											NeedToGenerate = false,
											startToLevel = 1,
											currentLevel = 1
									}, new SizesParams
										{ gameSize = GameSize.Size06x06, 
											NeedToGenerate = false,
											startToLevel = 1,
											currentLevel = 1
									}, new SizesParams
										{ gameSize = GameSize.Size07x07, 
											NeedToGenerate = false,
											startToLevel = 1,
											currentLevel = 1
									}, new SizesParams
										{ gameSize = GameSize.Size08x08, 
											NeedToGenerate = false,
											startToLevel = 1,
											currentLevel = 1
									}, new SizesParams
										{ gameSize = GameSize.Size09x09, 
											NeedToGenerate = false,
											startToLevel = 1,
											currentLevel = 1
									}
	                               }; 
}

[System.Serializable]
public class ModesToGenerate
{
	/// <summary>
	/// There is one entry for each of the six Modes values. Each new SizesToGenerate runs its own
	/// field initializer, so no two modes share SizesParams objects.
	/// </summary>
	public SizesToGenerate[] modes = {  new SizesToGenerate
                                        {
											gameMode = Modes.classic
                                    	}, new SizesToGenerate
										{
											gameMode = Modes.classicLoop
                                    	}, new SizesToGenerate
										{
											gameMode = Modes.colors
                                    	}, new SizesToGenerate
										{
											gameMode = Modes.colorsLoop
                                    	}, new SizesToGenerate
										{
											gameMode = Modes.colorsLoopMix
                                    	}, new SizesToGenerate
										{
											gameMode = Modes.colorsMix
                                    	}
	                               	};
}
