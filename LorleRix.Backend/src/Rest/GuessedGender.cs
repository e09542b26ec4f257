namespace LorleRix.Backend.Rest
{
    /// <summary>
    /// The gender the server guesses for a first name, as the value stored in the gender field.
    /// </summary>
    public class GuessedGender
    {
        public string DatabaseValue { get; set; }
    }
}
