// The files of this part name possible values as SelectionValueListFieldType.IPossibleValue; that
// name is the namespace LorleRix.DomainEntity.Schema.SelectionValueListFieldType.
global using SelectionValueListFieldType = LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
