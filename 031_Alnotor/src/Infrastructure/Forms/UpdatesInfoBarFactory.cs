/*
 * Builds an UpdatesInfoBarView for a set of instance wrappers. CheckConditionForDisplayingInfo
 * picks at most one build method on a fresh UpdatesInfoBarViewModel, or returns null when no bar
 * applies, and Create then returns null as well. Two other entry points configure a bar directly:
 * one for a platform update alone and one for a single instance's data update.
 */
using Alnotor.Infrastructure.Forms.Controls;
using Alnotor.Infrastructure.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alnotor.Infrastructure.Forms
{
    public static class UpdatesInfoBarFactory
    {
        public static UpdatesInfoBarView Create(ICollection<InstanceDisplay> appsToUpdate)
        {
            // Asks UpdateRequestor for the platform update; a null result simply means no platform
            // update in the checks below.
            var platformUpdate = UpdateRequestor.Instance.GetPlatformUpdate(silent: false);            
            var infoBarView = new UpdatesInfoBarView {DataContext = CheckConditionForDisplayingInfo(platformUpdate, appsToUpdate)};
            // A null DataContext means no case matched, so the caller receives null and shows no
            // bar.
            return (infoBarView.DataContext != null ? infoBarView : null);
        }
        public static UpdatesInfoBarView CreateOnlyPlatform(UpdatePlatformInfo platformUpdate)
        {
            // With no platform update there is nothing to show, so no view model is built.
            if (platformUpdate == null)
                return null;
            var viewModel = new UpdatesInfoBarViewModel(platformUpdate, appsUpdates: null);
            viewModel.BuildInfoBarForPlatformIsAvailableUpdate();
            return viewModel == null ? null : new UpdatesInfoBarView { DataContext = viewModel };
        }
        
        public static UpdatesInfoBarView CreateForAppInstance(InstanceDisplay instanceDisplay, string argsForInstaller)
        {
            // No platform update is passed, so PathForManualDownload and the update button come
            // from this instance's NewVersionInfo file path.
            var viewModel = new UpdatesInfoBarViewModel(null, new List<InstanceDisplay> { instanceDisplay });
            // The default updateDate selects the message variant without a date.
            viewModel.DatabaseUpdateAvailableBuild(instanceDisplay.DisplayString, argsForInstaller);
            return new UpdatesInfoBarView { DataContext = viewModel };
        }

        private static UpdatesInfoBarViewModel CheckConditionForDisplayingInfo(UpdatePlatformInfo updatePlatformInfo, IEnumerable<InstanceDisplay> appsToUpdate)
        {
            var viewModel = new UpdatesInfoBarViewModel(updatePlatformInfo, appsToUpdate);
            // Counts the wrappers that have a new version but an expired subscription. Example:
            // three wrappers, two with NewVersionInfo and one of those expired, gives 1.
            int appsUpdatableCount = appsToUpdate.Count(t => t.NewVersionInfo != null && t.SupportExpired);
            bool platformUpdateAvailable = updatePlatformInfo != null && updatePlatformInfo.CanUpgrade;
            // Checks run in priority order. If any EndDate has passed, only a platform update bar
            // can show; otherwise there is no bar.
            if (appsToUpdate.Any(t => t.EndDate < DateTime.Now))
            {
                if(platformUpdateAvailable)
                    viewModel.BuildInfoBarForPlatformIsAvailableUpdate();
                else
                    return null;
            }
            else if (appsToUpdate.Any(t => t.IsDeviceOfflineMoreThanTwoMonths))
            {
                // For devices offline over two months, a platform update wins, then a one-month
                // expiry warning, otherwise no bar.
                if (platformUpdateAvailable)
                    viewModel.BuildInfoBarForPlatformIsAvailableUpdate();
                else if(appsToUpdate.Any(t=> t.SupportExpiredMonthLater))
                    viewModel.SubscriptionExpirationWarningBuild();
                else
                    return null;
            }
            else if (appsToUpdate.Any(t => t.SupportExpired))
            {
                // Example: with a platform update and count 0 the platform-unavailable bar shows.
                // Count 1 with no platform update names that product. Count 1 with a platform
                // update, or a count of 2, gives the generic bar. Count 0 with no platform update
                // gives the plain expired bar.
                if (platformUpdateAvailable && appsUpdatableCount == 0)
                    viewModel.SubscriptionExpiredPlatformUpdateAvailableBuild();
                else if (appsUpdatableCount == 1 && !platformUpdateAvailable)
                {
                    var productName = appsToUpdate.First(t => t.NewVersionInfo != null && t.SupportExpired).DisplayString;
                    viewModel.SubscriptionExpiredDatabaseUpdateAvailableBuild(productName);
                }
                else if (appsUpdatableCount > 1 || platformUpdateAvailable)
                    viewModel.SubscriptionExpiredUpdatesAvailableBuild();
                else
                    viewModel.SubscriptionExpiredBuild();
            }
            else if (platformUpdateAvailable)
                viewModel.BuildInfoBarForPlatformIsAvailableUpdate();
            else if (appsToUpdate.Any(t => t.SupportExpiredMonthLater))
                viewModel.SubscriptionExpirationWarningBuild();
            else
                return null;
            // Reached only when one build method has configured the view model.
            return viewModel;
        }
    }
}
