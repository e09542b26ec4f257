/*
 * Base for app configurations that map app ids to feature lookups and report which apps are on or
 * off and which client targets apply. Subclasses fill AppFeatures, and each entry holds a
 * delegate, so availability is read again on every pass. The id lists and target list are lazy
 * iterators, reflecting feature state when they are enumerated.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Base.Configuration
{
	public abstract class AppConfiguration : IAppConfiguration
	{
		/// <summary>
		/// Shared instance whose IsAvailable is always true, usable as an AppFeatures entry that is
		/// never disabled.
		/// </summary>
		protected static readonly IFeature AlwaysOnFeature = new AlwaysAvailableFeature();

		protected sealed class AlwaysAvailableFeature : IFeature
		{
			public bool IsAvailable { get; } = true;
		}

		private readonly IFeatureSet _featureSet;
		protected Dictionary<string, Func<IFeature>> AppFeatures;

		public IEnumerable<string> EnabledAppIds => GetAppIdsWithEnabledState(true);

		public IEnumerable<string> DisabledAppIds => GetAppIdsWithEnabledState(false);

		public IEnumerable<TargetClient> TargetClients => GetTargetClients();

		protected AppConfiguration(IFeatureSet featureSet)
		{
			_featureSet = featureSet;
			AppFeatures = new Dictionary<string, Func<IFeature>>();
		}

		private IEnumerable<string> GetAppIdsWithEnabledState(bool enabled)
		{
			foreach (var featureItem in AppFeatures)
			{
				// The delegate runs once per entry on each pass, so for a given feature state an
				// id lands in exactly one of the enabled or disabled lists.
				if (featureItem.Value().IsAvailable != enabled)
					continue;

				yield return featureItem.Key;
			}
		}

		private IEnumerable<TargetClient> GetTargetClients()
		{
			// Mobile is always returned first. Watch is added when either Watch or
			// WatchSimulator is available.
			yield return TargetClient.Mobile;

			if (_featureSet.Watch.IsAvailable || _featureSet.WatchSimulator.IsAvailable)
				yield return TargetClient.Watch;
		}
	}
}
