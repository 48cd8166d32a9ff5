/*
 * Builds the per-user folder paths where the client keeps its files. GetRootPath picks an
 * application data folder, adds a VelriRen folder and, for Psa, a psa subfolder, and
 * GetLoginAssemblyPath appends login to that root.
 */
using System;
using System.IO;

namespace VelriRen.PSA.Login.Common
{
    public enum PsaAppFilesLocation
    {
        LocalSettings = 0,
        ApplicationData = 1,
    }

    public enum PsaCacheFilesLocation
    {
        Psa = 0,
        VelriRen = 1,
    }

    public class ClientConfig
    {
        public const string AppUserModelId = "velriren.psa";

        /// <summary>
        /// Any value other than ApplicationData maps to the local, non-roaming folder, including
        /// undefined enum values.
        /// </summary>
        private static Environment.SpecialFolder getCacheFilesLocation(PsaAppFilesLocation filesLocation)
        {
            switch (filesLocation)
            {
                case PsaAppFilesLocation.ApplicationData:
                    return Environment.SpecialFolder.ApplicationData;
                case PsaAppFilesLocation.LocalSettings:
                default:
                    return Environment.SpecialFolder.LocalApplicationData;
            }
        }

        public static string GetRootPath(PsaAppFilesLocation filesLocation, PsaCacheFilesLocation cacheLocation)
        {
            string pathTemp = Environment.GetFolderPath(getCacheFilesLocation(filesLocation));

            // Root for both cache locations.
            pathTemp = Path.Combine(pathTemp, "VelriRen\\");

            // For Psa the result is ...\VelriRen\psa\. The VelriRen case and any unknown value
            // keep ...\VelriRen\ as the root.
            switch (cacheLocation)
            {
                case PsaCacheFilesLocation.Psa:
                    pathTemp = Path.Combine(pathTemp, "psa\\");
                    break;
                case PsaCacheFilesLocation.VelriRen:
                default:
                    break;
            }

            return pathTemp;
        }

        /// <summary>
        /// Uses the roaming ApplicationData folder without the psa subfolder, giving
        /// ...\VelriRen\login.
        /// </summary>
        public static string GetLoginAssemblyPath()
        {
            return GetLoginAssemblyPath(PsaAppFilesLocation.ApplicationData, PsaCacheFilesLocation.VelriRen);
        }

        public static string GetLoginAssemblyPath(PsaAppFilesLocation filesLocation, PsaCacheFilesLocation cacheLocation)
        {
            return Path.Combine(GetRootPath(filesLocation, cacheLocation), "login");
        }
    }
}
