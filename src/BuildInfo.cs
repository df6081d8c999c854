/*
 * Loads build metadata once, when the persistent singleton first loads, from a serialized text
 * asset. It combines that data with inspector toggles and platform checks to expose build-kind
 * flags and a display string. The limited flag decides both the tags and whether showcase applies,
 * so the string never carries both tags.
 */
using System;
using UnityEngine;


public class BuildInfo : PersistentSingletonMonoBehaviour<BuildInfo>
{
	[SerializeField]
	private TextAsset buildInfoDataFile;

	[SerializeField]
	private bool boothBuild;

	[SerializeField]
	private bool showcaseBuild = true;

	[SerializeField]
	private bool simulateLimitedBuild;

	private BuildInfoData buildData;

	public string BuildInfoString {
		get;
		private set;
	}

	protected override void OnFirstLoad()
	{
		buildData = UnityHelper.DeserializeFromString<BuildInfoData>(buildInfoDataFile.text);

		// A failed or empty deserialization falls back to a record stamped with the current time
		// and not limited, so BuildDate and LimitedPublicBuild always have data to read.
		if (buildData == null)
		{
			buildData = new BuildInfoData();
		}

		BuildInfoString = "Build: " + BuildDate;

		if (LimitedPublicBuild)
		{
			BuildInfoString += " [Public]";
		}
		if (SpecialShowcaseBuild)
		{
			BuildInfoString += " [Showcase]";
		}
	}



	public bool DesktopVersion
	{
		get
		{
			// Running in the editor counts as desktop even when the platform flags say otherwise.
			return (!WebPlayerVersion && !MobileVersion || Application.isEditor);
		}
	}

	public bool WebPlayerVersion
	{
		get
		{
			return Application.isWebPlayer;
		}
	}

	public bool MobileVersion
	{
		get
		{
			return Application.isMobilePlatform;
		}
	}

	public bool BoothBuild
	{
		get
		{
			return boothBuild;
		}
	}

	public bool SpecialShowcaseBuild
	{
		get
		{
			return (showcaseBuild && !LimitedPublicBuild);
		}
	}

	public bool LimitedPublicBuild
	{
		get
		{
			return (buildData.LimitedBuild || (simulateLimitedBuild && Application.isEditor));
		}
	}

	public bool FullPublicBuild
	{
		get
		{
			return !LimitedPublicBuild;
		}
	}
	public DateTime BuildDate
	{
		get
		{
			return buildData.BuildDate;
		}
	}


	public class BuildInfoData
	{
		public BuildInfoData() 
			: this(DateTime.Now, false) 
		{
		}

		public BuildInfoData(DateTime buildDate, bool limitedBuild)
		{
			BuildDate = buildDate;
			LimitedBuild = limitedBuild;
		}

		public DateTime BuildDate {
			get;
			set;
		}

		public bool LimitedBuild {
			get;
			set;
		}

	}

}
