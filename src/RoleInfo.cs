/*
 * Role table row. GameDataManager keeps these in roleInfoList in file order, so duplicate ids are
 * not checked and a lookup by id has to search the list.
 */
using UnityEngine;

public class RoleInfo
{	
	public int id;         
	public string name;      
	public int level;        
	public string icon;      
	public string res;      
	public int profession;      
	public int hp;     
	public int atk;    
	public int def;    
	public int mp;    
	public int mpRestore;    
	public int moveSpeed;   
	public int atkSpeed;     
	public int crit;    
	public int critDamage;      
	public string hitEffect;    
}
