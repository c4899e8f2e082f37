using System;

namespace SendAdvancedEmail
{
    class Program
    {
        /// <summary>
        /// Passes the 16 command-line values to SendAdvancedEmail in its order; an empty attachment path means none.
        /// </summary>
        static void Main(string[] args)
        {
            CSendAdvancedEmail.SendAdvancedEmail(args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7],
                args[8] == "" ? null : args[8], args[9], args[10], int.Parse(args[11]), bool.Parse(args[12]),
                int.Parse(args[13]), args[14], args[15]);
            Console.WriteLine("Mail sent to " + args[2]);
        }
    }
}
