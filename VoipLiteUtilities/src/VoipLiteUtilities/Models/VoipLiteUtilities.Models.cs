/*
 * Holds shared constants and enums: the default database password and file name, the string keys
 * for stored VOIP settings, and the kinds of environment and service release.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.IO.Pipes;
using System.Security.Cryptography;

namespace VoipLiteUtilities.Models
{
	public static class DatabaseParam
	{
		public const string DEFAULT_DB_PWD = "<DB_PASSWORD>";
		public const string DEFAULT_DB_FILENAME = "voiplite.wdb";
		public const string VOIPBackgroundKey = "VOIP_BackgroundType";
		public const string VOIPBackgroundPath = "VOIP_BackgroundFile";
		public const string VOIPFilterKey = "VOIP_FilterType";
		public const string VOIPFilterPath = "VOIP_FilterFile";
		public const string VOIPMirrorChecked = "VOIP_MirrorChecked";
		public const string VOIPNvidiaChecked = "VOIP_NvidiaChecked";
		public const string VOIPLastLoginKey = "VOIP_LastLoginID";
		public const string VOIPLanguage = "VOIP_Language";
		public const string VOIPProfileInfo = "VOIP_ProfileInfo";
	}
	
	/// <summary>
	/// Numbering starts at 1, so a default value of 0 matches no member.
	/// </summary>
	public enum EnviromentType
	{
		EnvTypeReal = 1,
		EnvTypeStage,
		EnvTypeAlpha,
		EnvTypeCB,
		EnvTypeDemo
	}

	/// <summary>
	/// Also starts at 1, so an uninitialized value of 0 is not a valid release type.
	/// </summary>
	public enum ServiceReleaseType
	{
		ServiceTypeNCS = 1,
		ServiceTypeEvraRo,
		ServiceTypeRenlarenWORKS,
		ServiceTypePublicRenlarenWORKS
	}
}
