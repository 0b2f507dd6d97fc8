/*
 * A level document: number, category, name, cannon ball count, XP and cell grid. The base mappings
 * are registered first, then each field is paired with its snake_case server key. CompareTo orders
 * levels by levelNumber, so sorting a list gives ascending level numbers.
 */
using System;
using System.Linq.Expressions;
using Evrario;

namespace PlinkoServerObject
{
	[Serializable]
	public class Level : ServerObjectDocument, IComparable<Level>
	{
		//------------------- JSON properties -----------------------
		public int levelNumber;
		public string categoryID;
		public string name;
		public int cannon_balls;
		public int xpEarned;
		public LevelCell[] cells;
		
		/// <summary>
		/// One grid cell with its position, object type, rotation values, value and colour. Its
		/// mappings omit the type argument, which is inferred from each lambda.
		/// </summary>
		[Serializable]
		public class LevelCell : ServerObjectBase
		{
			public int positionY;
			public string objectType;
			public int cellType;
			public int rotationalDirection;
			public int rotationalSpeed;
			public int value;
			public int positionX;
			public string color;

			protected override void AddMappings()
			{
				AddMapping("position_y", () => positionY);
				AddMapping("object_type", () => objectType);
				AddMapping("cell_type", () => cellType);
				AddMapping("rotational_direction", () => rotationalDirection);
				AddMapping("rotational_speed", () => rotationalSpeed);
				AddMapping("value", () => value);
				AddMapping("position_x", () => positionX);
				AddMapping("color", () => color);
			}
		}
		//----------------------------------------------------	

		protected override void AddMappings ()
		{
			base.AddMappings ();
			AddMapping("level_number", () => levelNumber);
			AddMapping("category_id", () => categoryID);
			AddMapping("name", () => name);
			AddMapping("cannon_balls", () => cannon_balls);
			AddMapping("cells", () => cells);
			AddMapping("xp_earned", () => xpEarned);
		}

		public int CompareTo(Level otherLevel)
		{
			if(otherLevel == null)
			{
				// Returning 1 puts any level after null, following the IComparable convention that
				// null is less than every instance.
				return 1;
			}

			return levelNumber.CompareTo(otherLevel.levelNumber);
		}
	}
}
