/*
 * Joins string arrays and left-pads numbers with zeros to two, three or four digits.
 */
using UnityEngine;

namespace Nix.Text
{
	public class Utils
	{

		public static string JoinStringArray(string[] arr,string separator){
			return string.Join(separator, arr);
		}


		public static string int2String00(int num){
			if(num>99) return num.ToString();

			string fill= "00";
			string toFill = num+string.Empty;

			// Adds one zero per missing digit: 7 gives "07", while numbers above 99 come back
			// unchanged.
			return fill.Substring(0,fill.Length- toFill.Length) + toFill;
		}

		public static string int2String000(int num){
			if(num>999) return num.ToString();

			string fill= "000";
			string toFill = num+string.Empty;
			
			return fill.Substring(0,fill.Length- toFill.Length) + toFill;
		}

		public static string int2String0000(int num){
			if(num>9999) return num.ToString();

			string fill= "0000";
			string toFill = num+string.Empty;
			
			return fill.Substring(0,fill.Length- toFill.Length) + toFill;
		}
	}
}
