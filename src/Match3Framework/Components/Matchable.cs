using Match3Framework.Core;
using Match3Framework.Systems;

namespace Match3Framework.Components
{
    /// <summary>
    /// Lets its element take part in matches; a landed element asks for a match check of its cell.
    /// </summary>
    public class Matchable : ElementComponent<IElement>
    {
        protected override void Awake()
        {
            base.Awake();

            pElement.IsMatchable = true;

            IActiveElement activeElement = pElement as IActiveElement;
            if (activeElement != null)
            {
                activeElement.OnTokenLanded.AddListener(OnTokenLandedListener);
            }
        }

        private void OnTokenLandedListener()
        {
            MatchableSystem.Instance.RegisterMatchCandidate(this);
        }
    }
}
