/*
 * Maps a stored short code to a Types value: 1 gives Invisible and 2 gives Disable.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Types
{
    /// <summary>
    /// 無効条件種類区分クラス
    /// </summary>
    public class DisableConditionType
    {
        public enum Types
        {
            None = 0,
            Invisible = 1,
            Disable = 2,
        }
        public Types Type { get; private set; }

        public DisableConditionType(short type)
        {
            switch (type)
            {
                case 1:
                    this.Type = Types.Invisible;
                    break;

                case 2:
                    this.Type = Types.Disable;
                    break;

                // Any other code, including 0 and negatives, becomes None instead of throwing, so
                // an unknown stored value is never rejected.
                default:
                    this.Type = Types.None;
                    break;
            }
        }

        public DisableConditionType(Types type)
        {
            this.Type = type;
        }
    }
}
