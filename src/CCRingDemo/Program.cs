/*
 * Logs a start line, 100 counting lines and an end line, then waits until the logger has written
 * them all.
 */
namespace CCRing_Demo
{
    class Program
    {
        static void Main(string[] args)
        {
            DataLogger.Log("Application Starts");
            for (int i = 0; i < 100; i++)
                DataLogger.Log("Counting : " + i);

            DataLogger.Log("Application Ends");
            DataLogger.StopLogger();
        }
    }
}
