/*
 * Lifecycle states of a revision, numbered from one to four.
 */
namespace DalneNex.API.Domain.Enumerations
{
    public enum RevisionState : int
    {
        Draft = 1,
        Accepted = 2,
        Rejected = 3,
        Obsoleted = 4
    }
 }
