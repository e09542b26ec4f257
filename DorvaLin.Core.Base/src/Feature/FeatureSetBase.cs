/*
 * Base for feature sets. It keeps the server feature set for subclasses and builds feature objects
 * through IOC.Construct.
 */
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.Base.Feature
{
	public abstract class FeatureSetBase
	{
		protected IServerFeatureSet ServerFeatures;

		public FeatureSetBase(IServerFeatureSet serverFeatureSet)
		{
			ServerFeatures = serverFeatureSet;
		}

		protected static FeatureBase AFeature()
		{
			return IOC.Construct<FeatureBase>();
		}
	}
}
