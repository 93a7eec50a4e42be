/*
 * Provides two Android platform services: reading the installed package's version code, and
 * shutting the app down after reporting the device as offline.
 */
using System;
using System.Threading.Tasks;
using Android.Content.PM;

using Valute.Services; 

namespace Valute.Droid.Services
{
    public class AndroiServices : IAndroidServices
    {
        //*****************************************************************************************************************************************************

        #region Versioni

        public int GetAppVersion()
        {
            PackageInfo packageInfo = null;
            try
            {
                var context = Android.App.Application.Context; 
                // Any failure in the package lookup leaves packageInfo null, so the method returns
                // 0 instead of throwing.
                packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            }
            catch
            {
            }
            return packageInfo?.VersionCode ?? 0;
        }
         

        #endregion

        //*****************************************************************************************************************************************************
   

        #region Job Periodico

        public async Task CloseApp()
        {
            try
            {
                // The offline status is sent first; a network or server error is ignored, so the
                // process is killed either way.
                await App.CreateService.CloudService().SalvaDeviceAsync("", "", "offline");
            }
            catch (Exception)
            {
            }
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }


        #endregion

    }
}
