/*
 * Declares content plugged into a custom form: it fills a configurator and gets callbacks with the
 * created ICustomForm and on unloading.
 */
namespace DorvaLin.Core.Framework.Form.Custom
{
	public interface ICustomFormContent
	{
		void Configure(ICustomFormConfigurator configurator);

		void OnFormCreated(ICustomForm customForm);
		void OnFormUnloading();
	}
}
