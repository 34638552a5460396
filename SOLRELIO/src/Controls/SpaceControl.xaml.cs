/*
 * Blank spacer that takes its height and width from a SpaceControlDefinition and falls back to its
 * own size when the definition gives none.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Util;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SpaceControl.xaml
    /// </summary>
    public partial class SpaceControl : DataControl
    {
        #region Constructor

        public SpaceControl()
        {
            InitializeComponent();
        }

        #endregion

        #region DataControl Implementation
     

        public override void Initialize()
        {
            base.Initialize();

            if (Definition == null)
            {
                _Log.Error(string.Format("SpaceControl:: Initialize : Failed to initialize for Definition {0}. Definition is Null", Definition), LogType.Application);
                return;
            }

            var spaceDefinition = Definition as SpaceControlDefinition;

            if (spaceDefinition == null)
            {
                _Log.Error(string.Format("SpaceControl:: Initialize : Failed to typecast Control definition {0} to Space Control definition. Space Control Definition is Null", Definition), LogType.Application);
                return;
            }

            // Only positive sizes are applied; for example, Height 20 sets the spacer to 20, while
            // 0 or -1 keeps its current height.
            Space.Height = spaceDefinition.Height > 0 ? spaceDefinition.Height : Space.Height;
            Space.Width = spaceDefinition.Width > 0 ? spaceDefinition.Width : Space.Width;

        }
        #endregion
    }
}
