using System;
using System.IO;
using VelriRen.PSA.Domain.Shared.Login;
using VelriRen.PSA.Login.Common;
using Xunit;

public class VersionAndConfigTests
{
	[Fact]
	public void LoginVersionComputesTheProductVersions()
	{
		// Each value comes from the one assembly version: the first two parts, a release whose
		// year has 20 in front, and two-digit zero-padded parts for login folder names.
		Assert.Equal("17.3", LoginVersion.VersionNumber);
		Assert.Equal("17.3.4.0", LoginVersion.AssemblyVersionNumber);
		Assert.Equal("2017.3", LoginVersion.ReleaseVersionNumber);
		Assert.Equal("2017", LoginVersion.CopyrightYear);
		Assert.Equal("17.03.04.00", LoginVersion.AssemblyVersionNumberLoginFile);
		Assert.Equal("17.3.4.0", LoginVersion.ShowVersionNumber);
	}

	[Fact]
	public void GetReleaseVersionFromAssemblyTakesYearAndMajorElseTheBuiltInRelease()
	{
		Assert.Equal("2018.1", LoginVersion.GetReleaseVersionFromAssembly("18.1.2.0"));
		Assert.Equal(LoginVersion.ReleaseVersionNumber, LoginVersion.GetReleaseVersionFromAssembly("18"));
	}

	// Under Mono the tests run with MONO_IOMAP=all, as the launcher does, so '\' is a separator as on Windows.
	[Theory]
	[InlineData(PsaAppFilesLocation.ApplicationData, Environment.SpecialFolder.ApplicationData)]
	[InlineData(PsaAppFilesLocation.LocalSettings, Environment.SpecialFolder.LocalApplicationData)]
	public void GetRootPathIsVelriRenUnderTheFolderWithOrWithoutPsa(PsaAppFilesLocation location, Environment.SpecialFolder folder)
	{
		// GetFolderPath is joined with the platform separator, but VelriRen\\ and psa\\ keep
		// backslashes, so the expected strings mix both.
		string root = Environment.GetFolderPath(folder) + Path.DirectorySeparatorChar + "VelriRen\\";
		Assert.Equal(root, ClientConfig.GetRootPath(location, PsaCacheFilesLocation.VelriRen));
		Assert.Equal(root + "psa\\", ClientConfig.GetRootPath(location, PsaCacheFilesLocation.Psa));
	}

	[Fact]
	public void GetLoginAssemblyPathIsLoginUnderVelriRenInApplicationData()
	{
		string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		Assert.Equal(appData + Path.DirectorySeparatorChar + "VelriRen\\login", ClientConfig.GetLoginAssemblyPath());
	}
}
