/*
 * Queues formatted text during a frame and draws it in one SpriteBatch pass, either stacked down
 * from the top-left corner or at positions the caller gives. LoadResources must run first, since
 * it creates both queues, the sprite batch and the default font. DrawStrings renders both queues
 * and then empties them on every call, even when Visible is false, so hidden text does not pile
 * up.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PrototypeHelperLibrary
{
    public static class DebugText
    {
        static bool m_bVisible = true;
        static SpriteBatch m_ForegroundBatch;
        static SpriteFont m_DefaultFont;
        static List<String> m_StringList;

        class OutputTextData
        {
            public Vector2 pos;
            public String str;

            public OutputTextData( Vector2 _pos, String _str)
            {
                pos = _pos; str = _str;
            }
        }

        static List<OutputTextData> m_OutputTextList;

        static Color m_FontColor = Color.Black;
        public static bool Visible { get { return m_bVisible; } set { m_bVisible = value; } }
        public static Color FontColor { get { return m_FontColor; } set { m_FontColor = value; } }

        
        
        /// ========================================================
        /// ロード処理
        /// ========================================================
        public static void LoadResources( GraphicsDeviceManager graphics, ContentManager content)
        {
            m_StringList = new List<string>(64);
            m_OutputTextList = new List<OutputTextData>(32);

            m_DefaultFont = content.Load<SpriteFont>("Content\\Fonts\\Default");

            m_ForegroundBatch = new SpriteBatch(graphics.GraphicsDevice);
        }

        // 画面出力する文字列を登録する
        public static void Output(String str , params object[] args)
        {
            // String.Format applies the args at once, so later changes to the passed objects do
            // not alter the queued text.
            m_StringList.Add(String.Format(str , args));
        }
        
        public static void Output(Vector2 pos, String str, params object[] args)
        {
            m_OutputTextList.Add(new OutputTextData(pos , String.Format(str, args)));
        }
        
        //登録した文字列を描画
        public static void DrawStrings( )
        {
            if (m_bVisible)
            {
                m_ForegroundBatch.Begin();

                Vector2 pos = Vector2.Zero;
                foreach (string str in m_StringList)
                {
                    // The color is read at draw time, not when a string is queued, so every string
                    // in a frame uses the FontColor in effect when DrawStrings runs.
                    m_ForegroundBatch.DrawString(m_DefaultFont, str, pos, m_FontColor , 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.5f);
                    // Each unpositioned string moves the next one down by the font's line spacing,
                    // so the third string starts two line heights below the top.
                    pos.Y += m_DefaultFont.LineSpacing;
                }

                foreach (OutputTextData text in m_OutputTextList)
                {
                    // Positioned strings ignore the stacking offset, so they can overlap the
                    // stacked block.
                    m_ForegroundBatch.DrawString(m_DefaultFont, text.str, text.pos, m_FontColor, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.5f);
                }


                m_ForegroundBatch.End();
            }

            // 格納している文字列をクリアする
            m_StringList.Clear();
            m_OutputTextList.Clear();
        }

    }
}
