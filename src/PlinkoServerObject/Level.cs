/*
 * Serializable level document from the server. It holds the level number, category, name, cannon
 * ball count and XP, plus a cell grid where each cell gives object type, cell type, x/y position,
 * rotation direction and speed, value and colour.
 */
using System;
using Evrario;

namespace PlinkoServerObject
{
    [Serializable]
    public class Level : ServerObjectDocument
    {
        [Serializable]
        public class LevelCell
        {
            public int positionY;
            public string objectType;
            public int cellType;
            public int rotationalDirection;
            public int rotationalSpeed;
            public int value;
            public int positionX;
            public string color;
        }

        public int levelNumber;
        public string categoryID;
        public string name;
        public int cannon_balls;
        public int xpEarned;
        public LevelCell[] cells;
    }
}
