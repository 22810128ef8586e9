/*
 * Holds static flags that every script shares and that survive scene loads; GameManager and the UI
 * buttons write them, other scripts read them, and GameManager.Start resets most of them for each
 * battle.
 */
using UnityEngine;

namespace GlobalScripts
{
    public static class GlobalInfo
    {
		public static bool cameraFlag = false;
		public static bool cameraTrans = false;
		
		public static bool isSound = true;
		public static bool isMusic = true;
		
		public static bool targetposdefault = true;
		public static bool istankaim = true;
		
		public static int levelnumber;
		
		public static bool istankshell;
		public static bool isgunshell;
		
		public static bool isTankStop;
		
		public static bool isStartlauch;
		
		public static bool isPause;
		public static bool isEnd;
		public static bool isSuccess;
		
		public static bool isLeadBolt = true;
    }
}
