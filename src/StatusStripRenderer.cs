/*
 * Draws status-strip label text with TextRenderer and an end ellipsis, so text too long for its
 * label is cut short. All other items keep the system renderer's drawing.
 */
using System.Windows.Forms;

namespace DiskAudit
{
    class StatusStripRenderer : ToolStripSystemRenderer
    {
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            ToolStripStatusLabel statusLabel = e.Item as ToolStripStatusLabel;

            if (statusLabel == null)
            {
                base.OnRenderItemText(e);
                return;
            }

            TextRenderer.DrawText(e.Graphics, statusLabel.Text, statusLabel.Font,
                e.TextRectangle, statusLabel.ForeColor, TextFormatFlags.EndEllipsis);
        }
    }
}
