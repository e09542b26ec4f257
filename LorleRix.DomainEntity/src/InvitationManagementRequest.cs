namespace LorleRix.DomainEntity
{
    /// <summary>
    /// An iCalendar invitation answer that the server applies to the appointment it names.
    /// </summary>
    public class InvitationManagementRequest
    {
        public string EmailAddress { get; set; }

        public string ICsCommand { get; set; }

        public string ICalSource { get; set; }
    }
}
