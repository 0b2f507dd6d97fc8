/*
 * Holds the category name strings for balls, cannons and backgrounds as compile-time constants.
 */
using UnityEngine;



public class CategoryDef

{

    public const string Ball  = "ball";    
    
    public const string Cannon  = "cannon";    

    public const string Background  = "background";    

}
