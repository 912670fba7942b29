/*
 * Sends queued email: Main loads every row of tbl_sendemail whose sent flag is '0', ordered by id,
 * and passes each row's from, to, cc, subject and body to MailEmail. MailEmail builds a MIME
 * message and relays it through the configured SMTP smart host. It returns a status text and also
 * stores it in the static m_ErrorText. Main prints that status and reads m_ErrorText afterwards,
 * flagging the row sent='1' only when the text carries the success prefix. So MailEmail must
 * finish before the check for each row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Mail;
using System.Security.Principal;
using System.Net.Mail;
using LumiSoft.Net.Mime;
using LumiSoft.Net.SMTP.Client;
using System.IO;
using System.Data.OleDb;



namespace sendEmail
{
    public class sendEmail : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the status of the most recent MailEmail call, either the success sentence or an
        /// error message; each call overwrites it.
        /// </summary>
        private static string m_ErrorText = "";
        /// <summary>
        /// Read once when the type is initialised and used as the smart host for every message.
        /// </summary>
        public static string SmtpServer = System.Configuration.ConfigurationManager.AppSettings["SmtpServer"];
        public DataSet ds = null;
        public sendEmail()
        {
        }
        static void Main()
        {
            string connectionstring = System.Configuration.ConfigurationManager.ConnectionStrings["dbPribeRen"].ConnectionString;
            OleDbConnection objconnection = new OleDbConnection(connectionstring);
            DataSet objdataset1 = new DataSet();

            string strclass1 = "";
                strclass1 = "select * from tbl_sendemail where sent='0'  ORDER BY id";
            using (objconnection)
            {
                objconnection.Open();
                using (OleDbDataAdapter dataadapter1 = new OleDbDataAdapter(strclass1, objconnection))
                {
                    // The whole result is loaded and the connection closed before any mail goes
                    // out, so SMTP calls never hold the database connection open.
                    dataadapter1.Fill(objdataset1, "Email");
                }
                objconnection.Close();
            }

            // With no unsent rows nothing is sent and nothing is updated.
            if (objdataset1.Tables["Email"].Rows.Count > 0)
            {
                DataView myDataView = objdataset1.Tables[0].DefaultView;

                foreach (DataRowView myDataRowView in myDataView)
                {
                    DataRow myDataRow = myDataRowView.Row;
                    Console.WriteLine("Send email msg : " + MailEmail (myDataRow["from"].ToString() , myDataRow["to"].ToString()
                           , myDataRow["cc"].ToString()
                           , myDataRow["subject"].ToString(), myDataRow["body"].ToString()));
                    Console.WriteLine("");

                    // A failed row keeps sent='0', so a later run selects and retries it.
                    if (m_ErrorText.StartsWith("The msg has been sent"))
                        UpdateSendMail(myDataRow["id"].ToString());
                    
                }



            }
        }
        private static void UpdateSendMail(string id)
        {
            string strclass1 = "";
            strclass1 = "UPDATE tbl_sendemail set sent='1' where id= ?";
            string connectionstring = System.Configuration.ConfigurationManager.ConnectionStrings["dbPribeRen"].ConnectionString;
            OleDbConnection objconnection = new OleDbConnection(connectionstring);
            using (objconnection)
            {
                objconnection.Open();

                using (OleDbCommand myCommand = new OleDbCommand(strclass1, objconnection))
                {
                    myCommand.CommandType = CommandType.Text;
                    myCommand.Parameters.AddWithValue("?", id);
                    myCommand.ExecuteNonQuery();
                }

                objconnection.Close();
            }
        }

        static string MailEmail(string from, string to, string cc, string subject, string body) 
        {
            string strOutline;
            string[] ToArr;
            // Joins To and Cc into one list of envelope recipients; for example to "a@x;b@y" and
            // cc "c@z" give three entries.
            strOutline = to + ";" + cc;
            ToArr = strOutline.Split(';');

                 /// Init MIME message
                LumiSoft.Net.Mime.Mime oMime = new LumiSoft.Net.Mime.Mime();

                LumiSoft.Net.Mime.MimeEntity mainEntity = oMime.MainEntity;
                mainEntity.To = new AddressList();
                // Header addresses are parsed separately from ToArr. The headers show To and Cc,
                // while the envelope list decides who actually receives the message.
                mainEntity.To.Parse(to);

                mainEntity.Cc = new AddressList();
                mainEntity.Cc.Parse(cc);

                mainEntity.Bcc = new AddressList();
                mainEntity.Bcc.Parse("");

                mainEntity.From = new AddressList();
                mainEntity.From.Parse(from);

                mainEntity.Subject = subject;
                // The message is multipart/mixed, and its only child is a UTF-8 quoted-printable
                // text part holding the body.
                mainEntity.ContentType = LumiSoft.Net.Mime.MediaType_enum.Multipart_mixed;

                // Specify plain text body part
                LumiSoft.Net.Mime.MimeEntity entity = mainEntity.ChildEntities.Add();
                entity.ContentType = LumiSoft.Net.Mime.MediaType_enum.Text_plain;
                entity.ContentType_CharSet = "utf-8";
                entity.ContentTransferEncoding = LumiSoft.Net.Mime.ContentTransferEncoding_enum.QuotedPrintable;
                entity.DataText = body;

            try
            {
                /// Send msg                
                LumiSoft.Net.SMTP.Client.SMTP_Client client = new LumiSoft.Net.SMTP.Client.SMTP_Client();
                /// If you need to use smart/relay host, use UseSmartHost.
                client.UseSmartHost = true;
                client.SmartHost = SmtpServer;
                client.Port = 25;
                client.Username = System.Configuration.ConfigurationManager.AppSettings["Username"];
                client.Password = System.Configuration.ConfigurationManager.AppSettings["Password"];

                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                oMime.ToStream(ms);
                // Rewinds the stream after writing, so that Send reads the message from its first
                // byte.
                ms.Position = 0;

                // On a false result only the first reported error's text is kept. An exception
                // sets the status to the exception message instead, which also lacks the success
                // prefix.
                if (!client.Send(ToArr, from, ms))
                    m_ErrorText= client.Errors[0].ErrorText;
                else
                     m_ErrorText="The msg has been sent to " + to + " , " + cc+ " !!!" ;
            }
            catch (Exception x)
            {
                m_ErrorText = x.Message;
            }
            return m_ErrorText;
        }
    }

}
