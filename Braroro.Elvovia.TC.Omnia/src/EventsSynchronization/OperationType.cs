/*
 * Kinds of change an event synchronization can make to an event.
 */
namespace Braroro.Elvovia.TC.Omnia.EventsSynchronization
{
    public enum OperationType
    {
        Add,
        Update,
        Remove
    }
}
