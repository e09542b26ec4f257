/*
 * Shows the platform biometric prompt and turns its callback-based result into an awaitable bool.
 * IsAvailableAsync asks the system biometric manager whether authentication can run now.
 * VerifyAsync builds a prompt on the current activity and awaits a TaskCompletionSource that the
 * nested AuthenticationHandler completes. Exceptions in either method are logged and reported as
 * false rather than thrown.
 */
using System;
using System.Threading.Tasks;
using AndroidX.Biometric;
using Java.Util.Concurrent;
using Android.Content;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using VelreRa.Logging;
using Plugin.CurrentActivity;
using DorvaLin.CrossApp.Core.Services;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Resource.Strings;
using Exception = Java.Lang.Exception;
using Application = Android.App.Application;

namespace DorvaLin.Android.Core.Platform
{
	public class BiometricsService : IBiometricsService
	{
		private static readonly ILogger Logger = LogManager.Get<BiometricsService>();

		public Task<bool> IsAvailableAsync()
		{
			try
			{
				// Only the success status counts as available; any other status code, such as no
				// enrolled biometrics or no hardware, yields false.
				var available = BiometricManager.From(Application.Context).CanAuthenticate() == BiometricManager.BiometricSuccess;
				return Task.FromResult(available);
			}
			catch (Exception e)
			{
				Logger.Error("Checking biometric availability failed", e);
				return Task.FromResult(false);
			}
		}

		public async Task<bool> VerifyAsync(string title, string message)
		{
			try
			{
				var authenticationTaskCompletionSource = new TaskCompletionSource<bool>();

				// The prompt needs a FragmentActivity; if the current activity is of another type
				// the cast throws and the catch below returns false.
				var fragmentActivity = (FragmentActivity)CrossCurrentActivity.Current.Activity;
				var authenticationHandler = new AuthenticationHandler(authenticationTaskCompletionSource);
				IExecutor executor = ContextCompat.GetMainExecutor(fragmentActivity);

				var biometricPrompt = new BiometricPrompt(fragmentActivity, executor, authenticationHandler);

				// With confirmation not required, passive biometrics finish without an extra
				// confirm tap. Pressing the cancel button ends in OnAuthenticationError, which
				// resolves the task to false.
				var promptInfo = new BiometricPrompt.PromptInfo.Builder().SetTitle(title).SetDescription(message).SetNegativeButtonText(Strings.DialogCancel).SetConfirmationRequired(false).Build();
				biometricPrompt.Authenticate(promptInfo);

				return await authenticationTaskCompletionSource.Task;
			}
			catch (System.Exception e)
			{
				Logger.Error("Biometric verification failed", e);
				return false;
			}
		}

		/// <summary>
		/// Only errors and success complete the task; a rejected attempt is not overridden here, so
		/// the await keeps waiting. TrySetResult ignores any call after the first, so a late
		/// callback cannot throw.
		/// </summary>
		private class AuthenticationHandler : BiometricPrompt.AuthenticationCallback
		{
			private readonly TaskCompletionSource<bool> _authenticationTaskCompletionSource;

			public AuthenticationHandler(TaskCompletionSource<bool> authenticationTaskCompletionSource)
			{
				_authenticationTaskCompletionSource = authenticationTaskCompletionSource;
			}

			public override void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString)
			{
				_authenticationTaskCompletionSource.TrySetResult(false);
			}

			public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
			{
				_authenticationTaskCompletionSource.TrySetResult(true);
			}
		}
	}
}
