/*
 * Sub-type strings that refine an object icon: address kinds, document URL, e-mail attachment,
 * task kinds, duration-only time records and to-do letters.
 */
#pragma warning disable CS1591
using System;

namespace DorvaLin.Core.DSL.ViewModel.Resource
{
	public static class ObjectIconSubTypes
	{
		public const String SubTypeAddressSingleContact = "singlecontact";
		public const String SubTypeAddressCompany = "company";
		public const String SubTypeAddressContactPerson = "contactperson";
		public const String SubTypeDocumentUrl = "url";
		public const String SubTypeEmailAttachment = "attachment";
		public const String SubTypeTaskTicket = "ticket";
		public const String SubTypeTaskMilestone = "milestone";
		public const String SubTypeTimeRecordingDurationOnly = "durationonly";
		/// <summary>
		/// To-do sub-types are the single uppercase letters A, B and C.
		/// </summary>
		public const String SubTypeTodoA = "A";
		public const String SubTypeTodoB = "B";
		public const String SubTypeTodoC = "C";
	}
}
