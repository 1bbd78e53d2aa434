/*
 * Supplies a modal property-grid editor for an item's image. It opens an ImageEditorForm seeded
 * with the edited item's image property and returns the form's selected image when the dialog
 * closes with OK.
 */
using log4net;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Zalleren.Net2.CardDesigner
{
    public class ImageEditor : UITypeEditor
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            string returnValue = null;
            var edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // Without the Windows Forms editor service no dialog can be shown, so null is returned
            // at once.
            if (edSvc == null)
                return null;

            try
            {
                // If context.Instance is not a BaseItem, the as-cast yields null and the call
                // throws; the catch below turns that into a logged null result.
                ImageEditorForm form = new ImageEditorForm((context.Instance as BaseItem).GetProperty(PropertyType.Image));

                if (edSvc.ShowDialog(form) == DialogResult.OK)
                    returnValue = form.GetSelectedImage();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                // Both cancel and failure give null.
                returnValue = null;
            }

            return returnValue;
        }
    }
}
