/*
 * Plain data holder for one user record: an integer id, a name, a password string, an integer
 * role, five boolean flags, a department and a position. The class contains only field-backed
 * get/set properties, with no validation, defaults beyond the language's zero, false and null, or
 * database access. Callers fill and read it directly, so any rules about allowed values live
 * outside this class.
 */
using System;
using System.Data.OleDb;


namespace DatabaseLayer
{
   public class User
   {
       private int id;
       private string username;
       /// <summary>
       /// Holds whatever string the caller assigns; nothing here hashes or checks it.
       /// </summary>
       private string pwd;
       /// <summary>
       /// A bare integer; no range or meaning is enforced here.
       /// </summary>
       private int role;
       private bool at_DownLoad;
       private bool at_Upload;
       private bool at_Brouse;
       private bool at_Edit;
       private bool at_Delete;
       private string department;
       private string position;


       public int Id
       {
           get { return id; }
           set { id = value; }
       }
       public string UserName
       {
           get { return username; }
           set { username = value; }
       }
       public string Pwd
       {
           get { return pwd; }
           set { pwd = value; }
       }
       public int Role
       {
           get { return role; }
           set { role = value; }
       }
       public Boolean At_DownLoad
       {
           get { return at_DownLoad; }
           set { at_DownLoad = value; }
       }
       public Boolean At_Upload
       {
           get { return at_Upload; }
           set { at_Upload = value; }
       }
       public Boolean At_Brouse
       {
           get { return at_Brouse; }
           set { at_Brouse = value; }
       }
       public Boolean At_Edit
       {
           get { return at_Edit; }
           set { at_Edit = value; }
       }
       public Boolean At_Delete
       {
           get { return at_Delete; }
           set { at_Delete = value; }
       }
       public string Department
       {
           get { return department; }
           set { department = value; }
       }
       public string Position
       {
           get { return position; }
           set { position = value; }
       }

   }
}
