// Helper: utility methods, reached through GalneTor.Singleton<Helper>.GetInstance().
using System;
using UnityEngine;

public class Helper {
    private Helper() {
    }

    /// <summary>
    /// "RRGGBB" or "RRGGBBAA", with or without a leading '#'; alpha is FF when not given.
    /// </summary>
    public Color32 HexToColor(string hex) {
        hex = hex.TrimStart('#');
        byte a = hex.Length >= 8 ? Convert.ToByte(hex.Substring(6, 2), 16) : (byte)255;
        return new Color32(Convert.ToByte(hex.Substring(0, 2), 16), Convert.ToByte(hex.Substring(2, 2), 16), Convert.ToByte(hex.Substring(4, 2), 16), a);
    }
}
