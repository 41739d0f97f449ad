/*
 * Replaces Unity's Debug for code in the global namespace, where this class takes precedence over
 * the UnityEngine import. Every method has an empty body, so logging, line drawing and console
 * clearing calls do nothing.
 */
using UnityEngine;
using System;

public class Debug
{
	public static void LogWarning(object message, UnityEngine.Object context){
		
	}
	
	public static void LogWarning(object message){
		
	}
	
	public static void LogError(object message, UnityEngine.Object context){
		
	}
	
	public static void LogError(object message){
		
	}
	
	public static void Log(object message, UnityEngine.Object context){
		
	}
	
	public static void Log(object message){
		
	}
	
	public static void LogException(Exception exception){
		
	}
	
	public static void LogException(Exception exception, UnityEngine.Object context){
		
	}
	
	public static void DrawLine(Vector3 start, Vector3 end, Color color){
		
	}

	public static void ClearDeveloperConsole(){

	}
}
