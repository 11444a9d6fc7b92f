/*
 * Holds one AccessHelper in a static property, so every caller that reads DBM.DB shares that
 * instance and its connection.
 */
using System.Data.OleDb;


namespace DatabaseLayer
{
   public class DBM
   {
         private static AccessHelper dB;

         public static AccessHelper DB
         {
             get { return dB; }
             set { dB = value; }
         }
      

   

   }
}
