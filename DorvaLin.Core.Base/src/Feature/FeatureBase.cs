using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Feature.DataProvider.BuildTypes;
using DorvaLin.Core.Base.Feature.DataProvider.Platforms;
using DorvaLin.Core.Base.Feature.DataProvider.Products;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.Base.Feature
{
    /// <summary>
    /// A feature description built by chaining: each AvailableOn call adds a condition that one of
    /// its products (or platforms) matches the running one, each Requires call a server capability
    /// that must be available, and Toggle ends the chain. The rules are checked on every read of
    /// IsAvailable, against the current product, platform, build type and server.
    /// </summary>
    public class FeatureBase : IFeature
    {
        private readonly IProductProvider _productProvider;
        private readonly IPlatformProvider _platformProvider;
        private readonly IBuildTypeProvider _buildTypeProvider;
        private readonly List<Func<bool>> _conditions = new List<Func<bool>>();
        private ToggleValue _toggleValue = ToggleValue.On;

        public FeatureBase(IProductProvider productProvider, IPlatformProvider platformProvider, IBuildTypeProvider buildTypeProvider)
        {
            _productProvider = productProvider;
            _platformProvider = platformProvider;
            _buildTypeProvider = buildTypeProvider;
        }

        public bool IsAvailable
        {
            get
            {
                switch (_toggleValue)
                {
                    case ToggleValue.Off:
                        return false;
                    case ToggleValue.Debug:
                        return _buildTypeProvider.BuildType == BuildType.Debug && _conditions.All(condition => condition());
                    default:
                        return _conditions.All(condition => condition());
                }
            }
        }

        public FeatureBase AvailableOn(params Product[] products)
        {
            _conditions.Add(() => products.Any(IsRunningProduct));
            return this;
        }

        public FeatureBase AvailableOn(params Platform[] platforms)
        {
            _conditions.Add(() => platforms.Any(IsRunningPlatform));
            return this;
        }

        public FeatureBase Requires(IServerFeature serverFeature)
        {
            _conditions.Add(() => serverFeature.IsAvailable);
            return this;
        }

        /// <summary>
        /// The server capability is required only while the given product runs; other products
        /// are not held back by it.
        /// </summary>
        public FeatureBase Requires(Product product, IServerFeature serverFeature)
        {
            _conditions.Add(() => !IsRunningProduct(product) || serverFeature.IsAvailable);
            return this;
        }

        public IFeature Toggle(ToggleValue toggleValue)
        {
            _toggleValue = toggleValue;
            return this;
        }

        /// <summary>
        /// The types must match; a required version is a floor, and applies only when the running
        /// product's version is known.
        /// </summary>
        private bool IsRunningProduct(Product product)
        {
            Product running = _productProvider.Product;
            return running.Type == product.Type && IsVersionSufficient(running.Version, product.Version);
        }

        /// <summary>
        /// Like products, and a required sub type (Mac) must match as well.
        /// </summary>
        private bool IsRunningPlatform(Platform platform)
        {
            Platform running = _platformProvider.Platform;
            return running.Type == platform.Type
                   && (string.IsNullOrEmpty(platform.SubType) || string.Equals(running.SubType, platform.SubType, StringComparison.OrdinalIgnoreCase))
                   && IsVersionSufficient(running.Version, platform.Version);
        }

        private static bool IsVersionSufficient(Version runningVersion, Version requiredVersion)
        {
            return requiredVersion == null || runningVersion == null || runningVersion >= requiredVersion;
        }
    }
}
