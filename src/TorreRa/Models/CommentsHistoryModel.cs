/*
 * Holds one comment entry whose timestamp is a preformatted string rather than a DateTime, so
 * sorting by time needs parsing.
 */
namespace TorreRa.Models
{
    public partial class CommentsHistoryModel
    {
        public int RowId { get; set; }
        public string CommentDateTime { get; set; }
        public string Comments { get; set; }
        public string CommentedBy { get; set; }
    }
}
