/*
 * Initializes ExeCOMServer with the CaoManagedProvController type, then runs it; Initialize must
 * come before Instance.Run.
 */
using ORiN2.ManagedCaoProvBase;
using ORiN2.CAO.Provider.Utility;

namespace GoogleCloudStorage 
{
    class Program
    {
        static void Main(string[] args)
        {
            ExeCOMServer.Initialize(typeof(CaoManagedProvController));
            ExeCOMServer.Instance.Run();
        }
    }
}
