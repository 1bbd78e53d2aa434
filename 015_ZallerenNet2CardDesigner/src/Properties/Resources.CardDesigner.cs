namespace Zalleren.Net2.CardDesigner.Properties {
    // The framework window (part 031) shows this image on its start button.
    internal partial class Resources {
        internal static global::System.Drawing.Bitmap CardDesigner {
            get {
                object obj = ResourceManager.GetObject("CardDesigner", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
