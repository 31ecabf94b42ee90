/*
 * Shows timed subtitle lines during the cinematic, read from a text file in
 * StreamingAssets/Subtitles chosen by the menu's Subtitle setting, where 0 and 1 each pick a file
 * and 2 turns subtitles off. Update walks the parsed entries in order against
 * menu_script.m_timerVideo, moving between waiting for an entry's start and showing it until its
 * end, and OnGUI draws the current line. Init resets that walk so the sequence can replay.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

[Serializable]
public class subtitle_script : MonoBehaviour 
{
	private List<string> List_subtitle = new List<string>();
	private List<float> List_TimeStart = new List<float>();
	private List<float> List_TimeEnd = new List<float>();

	protected FileInfo theSourceFile = null;
	protected string text = " ";
	
	public  int 	m_iSubtitleIndex;
	public  bool 	m_bWait;
	public  bool 	m_bDisp;
	private DirectoryInfo Dir;
	private string path;
	
	public static Rect 		m_RectSubtitle = new Rect (0, 980, 1920, 100);

	private menu_script _menu;

	void Start()
	{
		Init();
		GameObject filePointer = GameObject.Find("ObjectMainMenu");
        _menu = filePointer.GetComponent<menu_script>();
		
		ParseFile();
	}
	
	public void Init()
	{
		m_iSubtitleIndex = 0;
		m_bWait = true;
		m_bDisp = false;
	}

	public void ParseFile()
	{
		if(_menu == null)
		{
			GameObject filePointer = GameObject.Find("ObjectMainMenu");
        	_menu = filePointer.GetComponent<menu_script>();
		}

		if(_menu.Subtitle != 2)
		{
			if(List_subtitle.Count != 0 || List_TimeStart.Count != 0 || List_TimeEnd.Count != 0)
			{
				List_subtitle.Clear();
				List_TimeStart.Clear();
				List_TimeEnd.Clear();
			}

			if(_menu.Subtitle == 0) // Anglais
			{ path = "Subtitles_EN.txt";}
			else if(_menu.Subtitle == 1) //Francais
			{ path  = "Subtitles_FR.txt";}

			StreamReader reader = new StreamReader(Application.streamingAssetsPath + "/Subtitles/" + path);
			string line;
			while(((line = reader.ReadLine()) != null))
			{
				if(line.Length == 0) continue;
	
				// A line containing # starts an entry: the next three lines are taken as start
				// time, end time and text, so the three lists stay the same length.
				if(line.Contains("#"))
				{	
					line = reader.ReadLine();
					string[] time = line.Split(':');
					List_TimeStart.Add(CalculateTime(time));

					line = reader.ReadLine();
					string[] time2 = line.Split(':');
					List_TimeEnd.Add(CalculateTime(time2));

					line = reader.ReadLine();
					List_subtitle.Add(line);	
				}
			}
			reader.Close();
		}
	}

	/// <summary>
	/// Fields are minutes, seconds and hundredths: 1:05:50 gives 60 + 5 + 0.5 = 65.5 seconds;
	/// fields past the third are ignored.
	/// </summary>
	private float CalculateTime(string[] _time)
	{
		float res = 0.0f;
		for(int i = 0; i < _time.Length; i++)
		{
			if(i == 0)
			{ res += float.Parse(_time[i]) * 60.0f;}
			if(i == 1)
			{ res += float.Parse(_time[i]);}
			if(i == 2)
			{ res += float.Parse(_time[i]) * 0.01f;}
		}
		return res;
	}

	void Update()
	{
		if(_menu.Subtitle != 2)
		{
			if(m_bDisp)
			{
				if(menu_script.m_timerVideo >= List_TimeEnd[m_iSubtitleIndex])
				{
					// At the last entry the index stays put and m_bWait stays false, so nothing
					// more is shown until Init is called.
					if(m_iSubtitleIndex < (List_subtitle.Count - 1))
					{
						m_iSubtitleIndex++;
						m_bWait = true;
					}
					m_bDisp = false;
				}
			}
			else if(m_bWait)
			{
				if(menu_script.m_timerVideo >= List_TimeStart[m_iSubtitleIndex])
				{
					m_bDisp = true;
					m_bWait = false;
				}
			}
		}
	}

	void OnGUI()
	{
		GUI.skin = _menu.m_usedSkin;
		GUI.depth = 0;
		if(m_bDisp)
		{
			GUI.Label(m_RectSubtitle, List_subtitle[m_iSubtitleIndex], "subtitle");
		}
	}
}
