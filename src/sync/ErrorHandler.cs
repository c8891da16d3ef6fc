namespace sync
{
    public class ErrorHandler
    {
    }
}
