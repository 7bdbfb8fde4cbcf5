/*
 * Declares the platform services that shared code obtains through injection. Each interface
 * extends IInjectable and exposes a small operation, most of them a parameterless Process
 * returning a device or environment value.
 */
using System;
using System.Collections.Generic;
using Central_API.DTO;
using PelneVan.Core;

namespace telrizo.FOMO
{
	public interface IGetClientPlatforms : IInjectable { ClientPlatforms  Process(); }
	public interface IGetDeviceId : IInjectable { string Process(); }
	public interface IGetDebugLevel : IInjectable { int Process(); }
	public interface IGetLanguages : IInjectable { Languages Process(); }
	public interface IHasNetwork : IInjectable { bool Process(); }
	/// <summary>
	/// The purpose defaults to None when omitted, and the caller chooses the Id.
	/// </summary>
	public interface ILocalNotifying : IInjectable { void Show(string title, string msg, int Id, LocalNotifyingPurpose purpose= LocalNotifyingPurpose.None); }
	public interface IGetUniqueId : IInjectable { string Process(); }
	public interface IGetPushNotificationID : IInjectable { string Process(); }
	/// <summary>
	/// Get returns a value of the requested type and takes a fallback, which defaults to the type's
	/// default value.
	/// </summary>
	public interface ILocalStorageProvider : IInjectable { T Get<T>(string key, T dflt = default); void AddOrUpdate(string key, object val); }
	/// <summary>
	/// Buttons are label and action pairs, and both the button list and the cancel action default
	/// to null.
	/// </summary>
	public interface IPopupDialog : IInjectable { void Process(string title, string message, List<(string, Action)> buttons = null, Action cancel = null); }
	public interface IUIThread : IInjectable { void Process(Action action); }
	public interface IToast : IInjectable { void Process(string msg); }
}
