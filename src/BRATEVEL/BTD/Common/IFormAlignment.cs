using System.Windows.Forms;

namespace BRATEVEL.BTD.Common
{
    /// <summary>
    /// A form that places other forms relative to itself.
    /// </summary>
    public interface IFormAlignment
    {
        void AlignMe(Form child);
        void AlignMeInside(Form child);
        void CentreMe(Form child);
        void AlignMeCentreScreen();
    }
}
