/*
 * Reads one NFC tag by starting a separate reader activity and awaiting the intent it returns,
 * then turns the Android tag into an NfcTag with a hex serial number and its NDEF records. While
 * the read is pending, cancelling the token cancels whichever reader activity is current. A
 * cancelled token or a null result ends as OperationCanceledException. Any other failure is logged
 * and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Nfc;
using Android.Nfc.Tech;
using VelreRa.Logging;
using DorvaLin.Core.Framework.Common.Devices.Nfc;
using DorvaLin.Android.Core.Activities;

namespace DorvaLin.Android.Core.Features.NfcReader
{
	public class NfcReader : INfcReader
	{
		private static readonly ILogger Logger = LogManager.Get<NfcReader>();
		
		private readonly NfcAdapter _nfcAdapter;

		/// <summary>
		/// GetDefaultAdapter gives null on a device without NFC, so availability needs the hardware
		/// and NFC switched on.
		/// </summary>
		public bool Available => _nfcAdapter != null && _nfcAdapter.IsEnabled;

		public NfcReader()
		{
			_nfcAdapter = NfcAdapter.GetDefaultAdapter(AppActivity.Instance);
		}

		public async Task<NfcTag> ReadAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				// Disposing the registration at the end of the block stops a later cancel from
				// reaching a reader activity.
				using (cancellationToken.Register(() => NfcReaderActivity.Current?.Cancel()))
				{
					var startActivityIntent = new Intent(global::Android.App.Application.Context, typeof(NfcReaderActivity));
					Intent intent = await AppActivity.Instance.StartActivityForResultAsync(startActivityIntent);

					// Checked after the await so a token cancelled while the activity was closing
					// still wins over any result it returned.
					cancellationToken.ThrowIfCancellationRequested();

					// A null result intent means the reader closed without delivering a tag.
					if (intent == null)
					{
						throw new OperationCanceledException();
					}

					var tag = intent.GetParcelableExtra("EXTRA_NFC_TAG") as global::Android.Nfc.Tag;
					return CreateTag(tag);
				}
			}
			catch (OperationCanceledException)
			{
				// Rethrown before the general handler so cancellation is never logged as an error.
				throw;
			}
			catch (Exception e)
			{
				Logger.Error("Failed reading nfc tag", e);
				throw;
			}
		}

		private NfcTag CreateTag(Tag tag)
		{
			return new NfcTag(GetSerialNumber(tag), CreateRecords(tag).ToArray());
		}

		private string GetSerialNumber(Tag tag)
		{
			var id = tag.GetId();
			if (id == null)
			{
				return string.Empty;
			}

			// Each id byte becomes two uppercase hex digits, e.g. bytes 0x04, 0xA1 give "04A1".
			return string.Join(string.Empty, id.Select(b => b.ToString("X2")));
		}

		private IEnumerable<NfcRecord> CreateRecords(Tag tag)
		{
			// Only the NDEF message cached when the tag was discovered is read; a tag without NDEF
			// or without a message yields no records.
			var records = global::Android.Nfc.Tech.Ndef.Get(tag)?.CachedNdefMessage?.GetRecords();
			if (records == null)
			{
				yield break;
			}

			foreach (var ndefRecord in records)
			{
				yield return CreateRecord(ndefRecord);
			}
		}

		private NfcRecord CreateRecord(global::Android.Nfc.NdefRecord ndefRecord)
		{
			var recordType = GetRecordType(ndefRecord.Tnf);
			var uri = GetRecordUri(ndefRecord.ToUri());
			return new NfcRecord(recordType, uri, ndefRecord.GetPayload(), ndefRecord.ToMimeType());
		}

		private Uri GetRecordUri(global::Android.Net.Uri uri)
		{
			return uri != null && Uri.TryCreate(uri.ToString(), UriKind.RelativeOrAbsolute, out var result)
					   ? result
					   : null;
		}

		private NfcRecordType GetRecordType(short tnf)
		{
			// Any TNF value without a case here maps to Unknown.
			switch (tnf)
			{
				case NdefRecord.TnfAbsoluteUri:
					return NfcRecordType.AbsoluteUrl;

				case NdefRecord.TnfEmpty:
					return NfcRecordType.Empty;

				case NdefRecord.TnfExternalType:
					return NfcRecordType.External;

				case NdefRecord.TnfMimeMedia:
					return NfcRecordType.Mime;

				case NdefRecord.TnfWellKnown:
					return NfcRecordType.WellKnown;

				case NdefRecord.TnfUnchanged:
					return NfcRecordType.Unchanged;

				default:
					return NfcRecordType.Unknown;
			}
		}
	}
}
