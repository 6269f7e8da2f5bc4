/*
 * Runs a callback once for each press of a chosen key, as a game component polled on every update.
 * The callback fires on the first update that sees the key down. Holding the key does nothing more
 * until an update sees it released, which rearms the helper.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PrototypeHelperLibrary
{
    public delegate void OnHelperKeyPress();


    public class KeyPressHelper : GameComponent
    {
        // 押すキーを決めておく変数
        protected Keys m_Key;
        
        // 現在キーが押されているか？の判別、ゲーム起動時は押されていない状態から開始する。
        protected bool m_bKeyPressed = false;

        protected OnHelperKeyPress m_OnKeyPress;

        public KeyPressHelper(Game game , Keys key , OnHelperKeyPress onKeyPress) : base(game)
        {
            m_Key = key;
            // The callback is invoked without a null check, so a null onKeyPress throws as soon as
            // the key is pressed.
            m_OnKeyPress = onKeyPress;
        }

        public override void Initialize()
        {
            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            KeyboardState kb = Keyboard.GetState();

            // 押すキーが押された時
            if (kb.IsKeyDown(m_Key) && m_bKeyPressed == false)
            {
                m_OnKeyPress();
                m_bKeyPressed = true;
            }
            // Keyboard.GetState().IsKeyUp(m_Key)で押されていないことを検査する。
            else if (Keyboard.GetState().IsKeyUp(m_Key) && m_bKeyPressed == true)
            {
                m_bKeyPressed = false;
            }

            base.Update(gameTime);
        }

    }
}
