/*
 * Holds the sound and music switches as static state and saves them as key=value lines in
 * Options.txt under the persistent data path. Every change raises SettingsChangedEvent. Init
 * writes the defaults when the file is missing and otherwise reads it. The setters do not write
 * the file, so SaveData must be called to keep a change.
 */
using System;
using UnityEngine;
using System.IO;

namespace Fenledex.DefendersOfTheForest{
	public class HedeSettings{
		
		private static bool sound = true;
		private static bool music = true;
		
		public delegate void SettingsChanged();
		public static event SettingsChanged SettingsChangedEvent;
		
		
		public static bool Sound{
			get{
				return sound;
			}
			set{
				sound = value;
				SignalChanges();
			}
		}
		
		public static bool Music{
			get{
				return music;
			}
			set{
				music = value;
				SignalChanges();
			}
		}
		
		public static void Init(){		
			
			if(!File.Exists(Application.persistentDataPath+"/Options.txt")){
				SaveData();
			}else{
				LoadData();
			}
			
		}
		
		public static void SaveData(){
			string filePath = Application.persistentDataPath+"/Options.txt";
			TextWriter tmpWriter = new StreamWriter(filePath);
			
			tmpWriter.WriteLine("Sound="+Sound.ToString());
			tmpWriter.WriteLine("music ="+Music.ToString());
			tmpWriter.Close();
			
		}
		
		/// <summary>
		/// Writes to the fields and not through the setters, so listeners get one
		/// SettingsChangedEvent after the whole file rather than one per key.
		/// </summary>
		public static void LoadData(){
			string filePath = Application.persistentDataPath+"/Options.txt";
			TextReader reader = new StreamReader(filePath);
			string line;
			
			while(true){
				//Read a line
				line = reader.ReadLine();
				//Check if its end of file
				if(line == null){break;}
				//Skip comment lines started with //
				if(line.Substring(0,2) == "//"){continue;}
				
				string[] parts = line.Split(new char[]{'='});
				
				//Check the format if it is incorrect skip this line
				if(parts.Length != 2){continue;}
				//else adjust the value
				string key = parts[0].Trim().ToLower();
				string val = parts[1].Trim().ToLower();
				if(key == "sound"){	sound = bool.Parse(val);
				}else if(key == "music"){ music = bool.Parse(val);
				}
				
			}
			reader.Close();
			SignalChanges();
		}
		
		private static void SignalChanges(){
			if(SettingsChangedEvent != null){
				SettingsChangedEvent();
			}
		}
	}
}
