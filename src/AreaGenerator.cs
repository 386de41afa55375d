/*
 * Hands out increasing integer area ids. Init sets the counter one past the largest id in the
 * list, or to 1 if the list is empty, and each NextId read or CreateArea call uses up one id.
 */
using System.Collections.Generic;
using UnityEngine;

public class AreaGenerator : Singleton<AreaGenerator>
{
    private int nextId = 1;

    public void Init(List<AreaData> areas){
        nextId = 1;
        for (int i=0;i<areas.Count;i++){
            if (areas[i].id >= nextId){
                nextId = areas[i].id+1;
            }
        }
    }

    public AreaData CreateArea(){
        return new AreaData(){
            id = NextId
        };
    }

    public int NextId {
        get {
            return nextId++;
        }
    }    
}
