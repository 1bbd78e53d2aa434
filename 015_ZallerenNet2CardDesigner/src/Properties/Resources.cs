/*
 * Exposes images and icons embedded in the assembly as static, typed properties of one internal
 * class. Every property reads through a single shared ResourceManager, which is created on first
 * use, and passes the shared culture field to each lookup. Setting Culture changes which localized
 * variant every later property read returns. No lookup runs before a property is first read.
 */
namespace Zalleren.Net2.CardDesigner.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class Resources {
        /// <summary>
        /// Cached manager shared by every property. It stays null until the ResourceManager getter
        /// first runs, and it is never reset afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Culture passed to every lookup. While it is null, ResourceManager.GetObject falls back
        /// to the current thread's UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// All members are static, so nothing in this class needs an instance to be constructed.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        /// <summary>
        /// Lazily builds the manager, so assembly resources are not touched until the first image
        /// or icon is read.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    // The base name must match the embedded resource's manifest name. If the
                    // namespace or file name changes without updating this string, construction
                    // still succeeds, but the first GetObject call throws
                    // MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Zalleren.Net2.CardDesigner.Properties.Resources", typeof(Resources).Assembly);
                    // The manager is fully built in a local before it is published to the shared
                    // field.
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Read and written directly, with no validation. It does not clear the manager or any
        /// object already returned.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                // A new value affects only lookups made after it is set. Images fetched earlier
                // keep the culture they were loaded with.
                resourceCulture = value;
            }
        }

        internal static global::System.Drawing.Bitmap Close {
            get {
                // GetObject returns null when no resource has this exact, case-sensitive name. The
                // cast below then passes that null through instead of throwing.
                object obj = ResourceManager.GetObject("Close", resourceCulture);
                // If the stored object is not a Bitmap, this cast throws InvalidCastException, so
                // the resource type and the property type must agree.
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Close1 {
            get {
                object obj = ResourceManager.GetObject("Close1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap cmdExit_Image {
            get {
                object obj = ResourceManager.GetObject("cmdExit_Image", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Copy {
            get {
                object obj = ResourceManager.GetObject("Copy", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Unlike the Bitmap properties, this one casts to Icon, so the stored entry must be an
        /// icon resource.
        /// </summary>
        internal static global::System.Drawing.Icon CopyIco {
            get {
                object obj = ResourceManager.GetObject("CopyIco", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Cut {
            get {
                object obj = ResourceManager.GetObject("Cut", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Icon CutIco {
            get {
                object obj = ResourceManager.GetObject("CutIco", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Delete {
            get {
                object obj = ResourceManager.GetObject("Delete", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Delete1 {
            get {
                object obj = ResourceManager.GetObject("Delete1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Icon DeleteIco {
            get {
                object obj = ResourceManager.GetObject("DeleteIco", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        /// The lookup key is the literal string, not the property name, so renaming the property
        /// alone keeps the lookup working.
        /// </summary>
        internal static global::System.Drawing.Bitmap Locked16 {
            get {
                object obj = ResourceManager.GetObject("Locked16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Locked6 {
            get {
                object obj = ResourceManager.GetObject("Locked6", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Paste {
            get {
                object obj = ResourceManager.GetObject("Paste", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Icon PasteIco {
            get {
                object obj = ResourceManager.GetObject("PasteIco", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Report {
            get {
                object obj = ResourceManager.GetObject("Report", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SendDown {
            get {
                object obj = ResourceManager.GetObject("SendDown", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SendToBack {
            get {
                object obj = ResourceManager.GetObject("SendToBack", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SendToFront {
            get {
                object obj = ResourceManager.GetObject("SendToFront", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Each getter performs a fresh GetObject call. Callers that read a property repeatedly
        /// trigger a lookup each time instead of reusing a cached field.
        /// </summary>
        internal static global::System.Drawing.Bitmap SendUp {
            get {
                object obj = ResourceManager.GetObject("SendUp", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Same pattern as the other Bitmap properties: look up by key with the shared culture,
        /// then cast, yielding null if the entry is absent.
        /// </summary>
        internal static global::System.Drawing.Bitmap X {
            get {
                object obj = ResourceManager.GetObject("X", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
