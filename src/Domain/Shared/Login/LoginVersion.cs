namespace VelriRen.PSA.Domain.Shared.Login
{
	public class LoginVersion
	{
		public const int YearPrefix = 20;
		public const int YearSuffix = 17;
		public const int VersionNumberMajor = 3;
		public const int VersionNumberMinor = 4;

		public const int ShowYearSuffix = 17;
		public const int ShowVersionNumberMajor = 3;
		public const int ShowVersionNumberMinor = 4;

		public static string VersionNumber = getVersion(YearSuffix, VersionNumberMajor);
		public static string AssemblyVersionNumber = getAssemblyVersion(YearSuffix, VersionNumberMajor, VersionNumberMinor);
		public static string ReleaseVersionNumber = getReleaseVersion(YearPrefix, YearSuffix, VersionNumberMajor);

		public static string CopyrightYear = YearPrefix.ToString() + YearSuffix.ToString();
		public static string AssemblyVersionNumberLoginFile = getAssemblyVersionLoginFile(YearSuffix, VersionNumberMajor, VersionNumberMinor);

		public static string ShowVersionNumber = getAssemblyVersion(ShowYearSuffix, ShowVersionNumberMajor, ShowVersionNumberMinor);

		public static string GetReleaseVersionFromAssembly(string assemblyVersion)
		{
			string[] splitVersion = assemblyVersion.Split('.');
			int[] intSplitVersion = System.Array.ConvertAll(splitVersion, int.Parse);
			if (splitVersion.Length < 2)
			{
				return ReleaseVersionNumber;
			}
			return getReleaseVersion(YearPrefix, intSplitVersion[0], intSplitVersion[1]);
		}

		private static string getVersion(int yearSuffix, int versionNumberMajor)
		{
			return string.Format("{0}.{1}", yearSuffix, versionNumberMajor);
		}

		private static string getAssemblyVersion(int yearSuffix, int versionNumberMajor, int versionNumberMinor)
		{
			return string.Format("{0}.{1}.{2}.0", yearSuffix, versionNumberMajor, versionNumberMinor);
		}

		private static string getAssemblyVersionLoginFile(int yearSuffix, int versionNumberMajor, int versionNumberMinor)
		{
			// D2 pads major and minor to two digits, turning 3 and 4 into "03" and "04". The
			// launcher compares login folder names against this form.
			return string.Format("{0}.{1}.{2}.00", yearSuffix, versionNumberMajor.ToString("D2"), versionNumberMinor.ToString("D2"));
		}

		private static string getReleaseVersion(int yearPrefix, int yearSuffix, int versionNumberMajor)
		{
			return string.Format("{0}{1}.{2}", yearPrefix, yearSuffix, versionNumberMajor);
		}
	}
}
