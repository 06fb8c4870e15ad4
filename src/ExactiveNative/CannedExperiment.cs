/*
 * Base class for canned experiment nodes. It keeps a default image and passes layout preparation,
 * image-manager creation and item painting to a CannedExperimentAdapter built around this object.
 * The adapter calls back through the ICannedExperiment members to read or replace the image
 * manager and to paint text. Layout asks the adapter to prepare before the base layout runs.
 */
using Brimerel.MethodEditor.Generic;

namespace Brimerel.MethodEditor.ExactiveNative
{
    internal abstract class CannedExperiment : NativeAction, ICannedExperiment
    {
        private CannedExperimentAdapter m_adapter;
        private System.Drawing.Image m_defaultImage;

        public CannedExperiment(Brimerel.MethodEditor.Link.Toolbox.IToolbox toolbox, Brimerel.MethodEditor.Generic.InstrumentValues instrumentValues, System.Drawing.Image defaultImage)
            : base(toolbox, instrumentValues)
        {
            // From here on this object owns the image and disposes it in Dispose.
            m_defaultImage = defaultImage;

            // The adapter is created after the image is stored, so it can see the whole object
            // once built.
            m_adapter = new CannedExperimentAdapter(this);
        }

        protected override void Dispose(bool disposeEvenManagedStuff)
        {
            if (disposeEvenManagedStuff)
            {
                // The field is cleared before the image is disposed, so afterwards Image returns
                // null rather than a disposed image.
                System.Drawing.Image image = m_defaultImage;
                m_defaultImage = null;

                if (image != null)
                {
                    image.Dispose();
                }
            }

            base.Dispose(disposeEvenManagedStuff);
        }

        public virtual System.Drawing.Image Image
        {
            get { return m_defaultImage; }
        }

        #region ICannedExperiment Members

        /// <summary>
        /// Lets the adapter read and replace the protected ImageManager.
        /// </summary>
        public Brimerel.MethodEditor.Link.Toolbox.IImageManager ImageManagerForAdapter
        {
            get { return ImageManager; }
            set { ImageManager = value; }
        }

        public void PaintTextForAdapter(System.Drawing.Graphics g, Brimerel.MethodEditor.Link.Toolbox.IArea inner, decimal scale)
        {
            // Calls PaintText, which is empty here, so nothing is drawn unless a subclass
            // overrides PaintText.
            PaintText(g, inner, scale);
        }

        public override void Layout(Brimerel.MethodEditor.Link.Toolbox.IPosition upperLeft)
        {
            m_adapter.PrepareLayout();

            base.Layout(upperLeft);
        }

        protected override void CreateNewImageManager(Brimerel.MethodEditor.Link.Toolbox.ISpan size)
        {
            m_adapter.CreateNewImageManager(size);
        }

        protected override void PaintText(System.Drawing.Graphics g, Brimerel.MethodEditor.Link.Toolbox.IArea inner, decimal scale)
        {
            // Override with an empty method to exclude user defined text in the node.
        }

        public override void PaintItem(System.Drawing.Graphics g, Brimerel.MethodEditor.Link.IActivityNode node, System.Drawing.Region region, decimal scale)
        {
            m_adapter.PaintItem(g, node, region, scale);
        }

        #endregion
    }
}
