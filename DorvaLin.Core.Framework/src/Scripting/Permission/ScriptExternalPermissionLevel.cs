namespace DorvaLin.Core.Framework.Scripting.Permission {
    /**
     *@brief Script external permission levels
     */
    internal enum ScriptExternalPermissionLevel {

        /**
         * Security level 1
         */
        PRIVATE,

        /**
         * Security level 2
         */
        CONFIDENTIAL,

        /**
         * table allows read access ("SELECT")
         */
        READ,

        /**
         * table allows record duplications
         */
        DUPLICATE,

        /**
         * table allows read and change times
         */
        READ_CHANGE_TIMES,

        /**
         * table allows read and update ("EDIT")
         */
        EDIT,

        /**
         * table allows read and delete ("DELETE")
         */
        DELETE,

        /**
         * table allows read, update and delete
         */
        UNRESTRICTED

    }
}
