/*
 * Provides the resource file storage, which offers one store: the crafty icon storage.
 */
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Storage.Files.Resources.CraftyIcons;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.Storage.Files.Resources
{
	public class ResourceFileStorage : IResourceFileStorage
	{
		public ICraftyIconResourceFileStorage CraftyIcons { get; }

		public ResourceFileStorage(IStorageItemRepository storageItemRepository, IDeviceInfoProvider deviceInfoProvider, IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
			ICrossDispatcher crossDispatcher, IServerFeatureSet serverFeatureSet)
		{
			// The store is built once here from all five injected services and kept for the
			// object's lifetime, so every caller of CraftyIcons shares the same instance.
			CraftyIcons = new CraftyIconResourceFileStorage(storageItemRepository, deviceInfoProvider, deviceDependentSizeCalculator, crossDispatcher, serverFeatureSet);
		}
	}
}
