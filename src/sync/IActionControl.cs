/*
 * Exposes one read-write Remember flag to an implementing control.
 */
namespace sync
{
    public interface IActionControl
    {
        bool Remember { get; set; }
    }
}
