/*
 * Builds a Color from separately supplied channel values and emits it on demand. Each channel
 * input writes into one working color. Set emits that color on ColorOut, then resets it to the
 * linked variable's value if one is set, or to DefaultValue otherwise. GetInputPoints exposes only
 * the channel inputs chosen by DataForSet, plus Set.
 */
using System.Collections.Generic;
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    /// <summary>
    /// Public enum RGBATypeEnum. R: Red, G: Green, B: Blue, A: Alpha.
    /// </summary>
    public enum RGBATypeEnum { RGBA, RGB, R, G, B, A };

    [ElementDefinition(Name = "ColorSetRGBA", Path = "Math/Color", Tooltip = "Set RGBA data in Color", Color = "#FFEB04FF")]
    public class ColorSetRGBA : Element, IInputPointParse
    {
        /// <summary>
        /// Chooses which channel inputs GetInputPoints exposes; the handlers for all four channels
        /// stay wired whatever it is.
        /// </summary>
        public RGBATypeEnum DataForSet;
        public INPUT_POINT<float> R = new INPUT_POINT<float>();
        public INPUT_POINT<float> G = new INPUT_POINT<float>();
        public INPUT_POINT<float> B = new INPUT_POINT<float>();
        public INPUT_POINT<float> A = new INPUT_POINT<float>();
        public INPUT_POINT Set = new INPUT_POINT();
        public OUTPUT_POINT<Color> ColorOut = new OUTPUT_POINT<Color>();

        /// <summary>
        /// Starting color, transparent black unless changed; channels not set before Set keep its
        /// values.
        /// </summary>
        public Color DefaultValue = new Color(0f, 0f, 0f, 0f);
        [HideInDiagram]
        public VARIABLE_LINK<Color> DefaultFromVariable = new VARIABLE_LINK<Color>();

        Color _returnValue;
        public override void Constructor()
        {
            R.Handler = RHandler;
            G.Handler = GHandler;
            B.Handler = BHandler;
            A.Handler = AHandler;
            Set.Handler = SetHandler;

            _returnValue = DefaultValue;
        }

        /// <summary>
        /// When the variable link was set, the working color starts from the variable's value
        /// rather than DefaultValue.
        /// </summary>
        void Start()
        {
            if (DefaultFromVariable.VariableWasSet)
            {
                _returnValue = DefaultFromVariable.Value;
            }
        }

        void RHandler(float value)
        {
            _returnValue.r = value;
        }

        void GHandler(float value)
        {
            _returnValue.g = value;
        }

        void BHandler(float value)
        {
            _returnValue.b = value;
        }

        void AHandler(float value)
        {
            _returnValue.a = value;
        }

        void SetHandler()
        {
            // Copies the working color before the reset so the emitted value keeps the channels
            // set since the last Set; e.g. with DefaultValue (0,0,0,0), R 1 then A 1 then Set
            // emits (1,0,0,1) and leaves (0,0,0,0) for the next round.
            Color returned = _returnValue;
            if (DefaultFromVariable.VariableWasSet)
            {
                _returnValue = DefaultFromVariable.Value;
            }
            else
            {
                _returnValue = DefaultValue;
            }
            ColorOut.Execute(returned);
        }

        public Dictionary<string, object> GetInputPoints()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            // For example RGB yields R, G, B and Set; Set is added in every case.
            switch (DataForSet)
            {
                case RGBATypeEnum.RGBA:
                    dictionary.Add("R", R);
                    dictionary.Add("G", G);
                    dictionary.Add("B", B);
                    dictionary.Add("A", A);
                    break;
                case RGBATypeEnum.RGB:
                    dictionary.Add("R", R);
                    dictionary.Add("G", G);
                    dictionary.Add("B", B);
                    break;
                case RGBATypeEnum.R:
                    dictionary.Add("R", R);
                    break;
                case RGBATypeEnum.G:
                    dictionary.Add("G", G);
                    break;
                case RGBATypeEnum.B:
                    dictionary.Add("B", B);
                    break;
                case RGBATypeEnum.A:
                    dictionary.Add("A", A);
                    break;
            }
            dictionary.Add("Set", Set);
            return dictionary;
        }
    }
}
