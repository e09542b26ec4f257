namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    /// <summary>
    /// Repräsentiert einen Eintrag in der Adressbuch-Gruppenauswahl.
    /// </summary>
    /// <remarks>
    /// Implementierungen müssen eine 1:1-Abbildung des Gruppeninhalts abbilden - diese werden sowohl dafür benutzt
    /// zur Anzeige von Adressbuch-Gruppen wie auch als Auswahlparameter. Eine Implementierung ohne permanenten Context
    /// nach außen ist nicht unterstützt.
    /// </remarks>
    public interface IAddressBookGroup
    {
        /// <summary>
        /// Ruft den Anzeigenamen des Eintrags ab.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Ruft die ID der Gruppe ab.
        /// </summary>
        object Id { get; }
    }
}
