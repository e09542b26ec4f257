/*
 * Runs one versioned change to a database inside a transaction, moving it from version From to
 * version To. Subclasses supply the change and the reads and writes of the stored version. Execute
 * reads the current version, skips work already done, rejects a database that is behind this step,
 * and otherwise migrates and then records To. Equality and hashing use only From.
 */
using System;
using DorvaLin.Core.Storage.Databases;

namespace DorvaLin.Core.Storage.Common.Migration {
   public abstract class DatabaseMigrationBase : IEquatable<DatabaseMigrationBase> {
      public abstract Int32 From { get; }

      /// <summary>
      /// With From 3 this defaults to 4; subclasses may override it to span more versions.
      /// </summary>
      public virtual Int32 To => this.From + 1;

      internal void Execute( IDatabaseTransaction transaction ) {
         var current = this.GetCurrentDatabaseVersion( transaction );
         // With From 3 and To 4: current 4 or higher returns, current 2 throws, current 3
         // migrates.
         if ( current >= this.To ) {
            return;
         }

         if ( current < this.From ) {
            throw new InvalidMigrationOrderException();
         }

         this.Migration( transaction );
         // The new version is written only after Migration returns, so a throwing migration leaves
         // the stored version unchanged.
         this.SetDatabaseVersion( transaction, this.To );
      }

      public bool Equals( DatabaseMigrationBase other ) {
         if ( other is null ) {
            return false;
         }

         return this.From == other.From;
      }

      public override bool Equals( Object obj ) {
         if ( obj is null ) {
            return false;
         }

         if ( ReferenceEquals( this, obj ) ) {
            return true;
         }

         if ( obj.GetType() != this.GetType() ) {
            return false;
         }

         return this.Equals( ( DatabaseMigrationBase )obj );
      }

      /// <summary>
      /// Consistent with Equals, which compares only From.
      /// </summary>
      public override int GetHashCode() => this.From;

      private protected abstract void Migration( IDatabaseTransaction transaction );

      private protected abstract Int32 GetCurrentDatabaseVersion( IDatabaseTransaction transaction );

      private protected abstract void SetDatabaseVersion( IDatabaseTransaction transaction, Int32 to );

      public static bool operator ==( DatabaseMigrationBase left, DatabaseMigrationBase right )
         => Object.Equals( left, right );

      public static bool operator !=( DatabaseMigrationBase left, DatabaseMigrationBase right )
         => !Object.Equals( left, right );
   }
}
