/*
 * Base for board tiles: it holds each tile's shape, role, link flags and colours, and declares
 * empty virtual hooks that BtnSlot2D overrides. It also converts between Color and SlotTargetColor
 * through the palettes on Game.Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtnSlot : MonoBehaviour {

	public SlotType type;
	public SlotSpType SpType;

	public bool linkedToStart;
	/// <summary>
	/// alreadyChecked is the visit flag for the Classic-mode link walk; sourcesChecked does the
	/// same job per source in Colors mode.
	/// </summary>
	public bool alreadyChecked;
	public bool colorChecked;

	public int slotID;

	public Color colorLinked;
	public Color colorUnlinked;
	public Color slotColor;
	public Color sourceColor;
	public Color targetColor;

	public SlotTargetColor mainColor;

	[Header("Generator")]
	public int nbPath;
	public List<bool> sourcesChecked = new List<bool>();


	public virtual void CheckNeighbours(){
	}

	public virtual void SetBordures(){
		

	}

	public virtual void Init(bool forceAngle = false,int turns = 0){
	}

	public virtual void Turn(bool init = false){

	}

	public virtual void CheckLinked(){
	
	}

	public virtual void SetColor(){
	}

	/// <summary>
	/// Checks typeColor 0 to 2 as Rouge, Bleu and Jaune, then mix2Colors 0 to 2 as Violet, Vert and
	/// Orange, then mix3Colors as Blanc. The first exact match wins, and any other colour gives
	/// None.
	/// </summary>
	public SlotTargetColor ConvertColorToEnum(Color color){

		if(color == Game.Instance.typeColor[0]){
			return SlotTargetColor.Rouge;
		}else if(color == Game.Instance.typeColor[1]){
			return SlotTargetColor.Bleu;
		}else if(color == Game.Instance.typeColor[2]){
			return SlotTargetColor.Jaune;
		}else if(color == Game.Instance.mix2Colors[0]){
			return SlotTargetColor.Violet;
		}else if(color == Game.Instance.mix2Colors[1]){
			return SlotTargetColor.Vert;
		}else if(color == Game.Instance.mix2Colors[2]){
			return SlotTargetColor.Orange;
		}else if(color == Game.Instance.mix3Colors){
			return SlotTargetColor.Blanc;
		}else{
			return SlotTargetColor.None;
		}
	}

	/// <summary>
	/// None and any value not listed here map to colorUnlinked.
	/// </summary>
	public Color ConvertEnumToColor(SlotTargetColor color){
		
		switch(color){
		case SlotTargetColor.None : return colorUnlinked;
		case SlotTargetColor.Rouge : return Game.Instance.typeColor[0];
		case SlotTargetColor.Bleu : return Game.Instance.typeColor[1];
		case SlotTargetColor.Jaune : return Game.Instance.typeColor[2];
		case SlotTargetColor.Violet : return Game.Instance.mix2Colors[0];
		case SlotTargetColor.Vert : return Game.Instance.mix2Colors[1];
		case SlotTargetColor.Orange : return Game.Instance.mix2Colors[2];
		case SlotTargetColor.Blanc : return Game.Instance.mix3Colors;
		}
		
		return colorUnlinked;
	}
}
