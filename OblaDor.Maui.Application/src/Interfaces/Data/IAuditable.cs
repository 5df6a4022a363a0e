/*
 * Creation, modification and deletion audit fields. The timestamps are nullable, while the user
 * strings are declared non-null.
 */
namespace OblaDor.Maui.Application.Interfaces.Data;

public interface IAuditable
{
    string createdBy { get; set; }
    DateTimeOffset? createdOn { get; set; }
    string deletedBy { get; set; }
    DateTimeOffset? deletedOn { get; set; }
    string modifiedBy { get; set; }
    DateTimeOffset? modifiedOn { get; set; }
}
