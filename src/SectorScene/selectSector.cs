/*
 * Keeps the current sector coordinates. On Start and after each changeSector it requests that
 * sector's JSON list from the catalogue service, rebuilds SectorStars from it, has generateSector
 * replace the star objects, then writes the label and hides the progress bar. Nothing is rebuilt
 * until the coroutine resumes after the download, so the old sector stays shown in between.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SectorScene
{
	/// <summary>
	/// Holds the sector shown: loads its objects from the catalogue service at start and steps to a
	/// neighbouring sector on request.
	/// </summary>
	public class selectSector : MonoBehaviour
	{
		public int xSector = 0;
		public int ySector = 0;
		public int zSector = 0;
		public bool isFirst = true;
		public GameObject sector;
		public Text uiLabel;
		public List<StarInfo> SectorStars = new List<StarInfo>();
		public List<TextMeshPro> starNames = new List<TextMeshPro>();
		public generateSector secGen;
		[SerializeField] private SectorGUI2 guiScript;

		void Start()
		{
			StartCoroutine(GetSector());
		}

		public void changeSector(int x, int y, int z)
		{
			// Offsets add to the current coordinates: from (0, 0, 0), changeSector(1, 0, -1) loads
			// sector (1, 0, -1).
			xSector += x;
			ySector += y;
			zSector += z;
			StartCoroutine(GetSector());
		}

		private IEnumerator GetSector()
		{
			WWW hs_post = new WWW("http://www.galaxydata.example/getSector/" + xSector + "/" + ySector + "/" + zSector);

			yield return hs_post; //Wait until the download is done.

			try
			{
				var N = JSON.Parse(hs_post.text);
				SectorStars = new List<StarInfo>();
				for (int i = 0; i < N.Count; i++)
				{
					SectorStars.Add(new StarInfo
					{
						starID = N[i]["starID"].Value,
						starName = N[i]["starName"].Value,
						objectType = N[i]["objectType"].Value,
						starType = N[i]["starType"].Value,
						systemType = N[i]["systemType"].Value,
						x = N[i]["x"].AsFloat,
						y = N[i]["y"].AsFloat,
						z = N[i]["z"].AsFloat,
						distance = N[i]["distance"].AsFloat,
						radius = N[i]["radius"].AsFloat
					});
				}
				// This must follow the list rebuild, as generateStars reads SectorStars and sets
				// starCounter, which the label shows.
				secGen.generateStars();
				uiLabel.text = guiScript.FirstLetterToUpper(guiScript.miscStrings[0]) + " (" + xSector + ", " +
					ySector + ", " + zSector + ") - " +
					secGen.starCounter + " " +
					guiScript.FirstLetterToUpper(guiScript.miscStrings[1]);
				guiScript.progressBar.SetActive(false);
			}
			catch (NullReferenceException)
			{
				Debug.Log("No Internet Connection");
			}
		}
	}
}
