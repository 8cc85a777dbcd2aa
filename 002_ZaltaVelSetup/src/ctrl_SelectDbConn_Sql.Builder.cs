using System.Data.SqlClient;

namespace ZaltaVel.Setup
{
    public partial class ctrl_SelectDbConn_Sql
    {
        /// <summary>
        /// The connection being edited. Init replaces it; the initializer keeps the change
        /// handlers from seeing null before that.
        /// </summary>
        private SqlConnectionStringBuilder _builder = new SqlConnectionStringBuilder();
    }
}
