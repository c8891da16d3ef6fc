/*
 * Builds one ribbon renderer and shares its color table through a static field for other code to
 * read.
 */
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

namespace sync
{
    [Microsoft.VisualBasic.CompilerServices.StandardModule]
    internal sealed class Theme
    {
        private static RibbonProfessionalRenderer theme = new RibbonProfessionalRenderer();
        /// <summary>
        /// Static initializers run in textual order, so theme already exists when this line reads
        /// its color table.
        /// </summary>
        public static RibbonProfesionalRendererColorTable ColorTable = theme.ColorTable;
    }
}
