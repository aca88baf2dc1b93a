/*
 * Draws one asset connector as a filled transient circle and passes mouse input on it to the
 * connector's AssetConnectors object. The fill color follows state: blue when selected, light blue
 * when pre-selected and valid, red when pre-selected but invalid, and otherwise the connector's
 * own color. Changing Selected or PreSelected asks the current transient manager to redraw;
 * setting IsValid does not. The position is read from the connector's transform on every draw, so
 * the circle follows the connector without any stored state here.
 */
using System.Drawing;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Color = System.Drawing.Color;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    public class ConnectorTransient : Transient
    {
        /// <summary>
        /// Windows mouse message ids compared against DeviceInputEventArgs.Message in
        /// OnDeviceInput.
        /// </summary>
        private const int WM_LBUTTONDOWN = 513;
        private const int WM_LBUTTONUP = 514;
        private const int WM_MOUSEMOVE = 512;
        private const int WM_MOUSELEAVE = 675;

        private Point3d _position;
        private double _radius;

        /// <summary>
        /// Supplies position, color, unit factor and the AssetConnectors object that receives the
        /// click, enter and leave events.
        /// </summary>
        private Connector m_connector;

        public ConnectorTransient(Connector connector)
        {
            Selected = false;
            PreSelected = false;
            m_connector = connector;
        }
        private bool _selected;
        private bool _preSelected;
        /// <summary>
        /// Records that an enter event has been fired, so a stream of mouse-move messages raises
        /// only one enter until the next leave.
        /// </summary>
        private bool m_bMouseOver;

        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    Redraw();
                }
            }
        }

        public bool PreSelected
        {
            get { return _preSelected; }
            set
            {
                if (_preSelected != value)
                {
                    _preSelected = value;
                    Redraw();
                }
            }
        }

        /// <summary>
        /// Consulted only when PreSelected is true and Selected is false.
        /// </summary>
        public bool IsValid { get; set; }

        private readonly Color selectedColor = Color.Blue,
                               preSelectedColor = Color.LightBlue,
                               invalidColor = Color.Red;

        /// <summary>
        /// Returning 0 sets no extra drawable attributes.
        /// </summary>
        protected override int SubSetAttributes(DrawableTraits traits)
        {
            return 0;
        }

        /// <summary>
        /// Saves the incoming fill type and color and restores them at the end, so the forced fill
        /// and state color do not carry over into later drawing through the shared traits.
        /// </summary>
        protected override void SubViewportDraw(ViewportDraw vd)
        {
            SubEntityTraits traits = vd.SubEntityTraits;
            FillType fillType = traits.FillType;
            EntityColor traitColor = traits.TrueColor;
            traits.FillType = FillType.FillAlways;

            if (Selected)
            {
                traits.TrueColor = new EntityColor(selectedColor.R, selectedColor.G, selectedColor.B);
            }
            else if (PreSelected)
            {
                if (IsValid)
                    traits.TrueColor = new EntityColor(preSelectedColor.R, preSelectedColor.G, preSelectedColor.B);
                else
                    traits.TrueColor = new EntityColor(invalidColor.R, invalidColor.G, invalidColor.B);
            }
            else
            {
                traits.TrueColor = new EntityColor(m_connector.ConnectorColor.R, m_connector.ConnectorColor.G, m_connector.ConnectorColor.B);
            }

            // Static connectors use the cached transform and others the live WCS. Only its
            // translation is used, so the circle is centred on the connector origin and lies flat,
            // normal to Z.
            Matrix3d cachedWcsTransformation = m_connector.IsStatic ? m_connector.CachedWCS : m_connector.WCS;
            _position = new Point3d(cachedWcsTransformation.Translation.X, cachedWcsTransformation.Translation.Y, cachedWcsTransformation.Translation.Z);
            // The radius is 3 divided by the conversion factor; a factor of 0.5 gives a radius of
            // 6, and a factor of 2 gives 1.5.
            _radius = 3d / m_connector.UnitsConversionFactor;
            vd.Geometry.Circle(_position, _radius, Vector3d.ZAxis);

            traits.FillType = fillType;
            traits.TrueColor = traitColor;
        }

        /// <summary>
        /// Returning false tells AutoCAD that viewport-dependent drawing is needed, so
        /// SubViewportDraw runs and draws the circle.
        /// </summary>
        protected override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.PushPositionTransform(PositionBehavior.World, Point2d.Origin);
            return false;
        }

        /// <summary>
        /// Called only when Selected or PreSelected actually changes value; an empty
        /// IntegerCollection is passed as the viewport list.
        /// </summary>
        private void Redraw()
        {
            TransientManager.CurrentTransientManager.UpdateTransient(this, new IntegerCollection());
        }

        protected override void OnDeviceInput(DeviceInputEventArgs e)
        {
            // The base handler runs first; any message other than the three handled below passes
            // through with no action.
            base.OnDeviceInput(e);

            switch (e.Message)
            {
                case WM_LBUTTONDOWN:
                    // LBUTTON DOWN
                    m_connector.AssetConnectors.FireConnectorClickEvent(m_connector);
                    break;

                case WM_MOUSEMOVE:

                    if (!m_bMouseOver)
                    {
                        m_bMouseOver = true;
                        m_connector.AssetConnectors.FireConnectorMouseEnter(m_connector);
                    }
                    break;

                case WM_MOUSELEAVE:
                    // Reset before the leave event fires, so the next mouse move raises a fresh
                    // enter event.
                    m_bMouseOver = false;
                    m_connector.AssetConnectors.FireConnectorMouseLeave(m_connector);
                    break;
            }
        }
    }
}
