// Stand-in for Unity's UnityEngine.LayerMask: a bit mask of layers, with a name table of Unity's builtin layers plus the user layers the game names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        // Layers 0-7 are Unity's builtin ones; 8 on are the user layers the scripts look up by name.
        static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "Concrete", "Clues", "PlayerLayer", "ExamineLayer", "EquippedLayer", "InventoryLayer", "CullingLayer", "TerrainLayer",
            "BlockDatagraph", "HiddenWall", "IgnorePickUp", "InteractIgnorePickUp", "Invisible", "MenuUI", "NavMesh", "PlayerAudioLayer",
            null, null, null, null, null, null, null, null
        };

        public int value { get { return m_Mask; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.m_Mask = intVal;
            return m;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (s_Names[i] != null && s_Names[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null) return 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}
