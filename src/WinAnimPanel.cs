/*
 * Animates a row of figures by cycling each Image through the first three sprites of mansSprite
 * every 0.1 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
public class WinAnimPanel:MonoBehaviour
{  
   public RectTransform proivt;
   public Sprite[] mansSprite;
   
   public Image[] mans;
   private int[] initalIndex;
   float timer;
   void Start()
   {  
      initalIndex=new int[mans.Length];
      for(int i=0;i<mans.Length;i++)
      {    
           // Random.Range with int bounds excludes the upper one, so each figure starts on frame 0
           // or 1 and the figures fall out of step.
           initalIndex[i]=Random.Range(0,2);     
           mans[i].sprite=mansSprite[initalIndex[i]];
      }
   }
   void Update()
   {    
        timer+=Time.deltaTime;
        if(timer>=0.1f)
        {
             for(int i=0;i<mans.Length;i++)
             {
         
                   // Frames run 0, 1, 2 and back to 0, so mansSprite must hold at least three
                   // sprites.
                   if(initalIndex[i]==2)
                    {
                         initalIndex[i]=0;
                    }
                       else
                   {   
                       initalIndex[i]++;
                   }
              
                       mans[i].sprite=mansSprite[initalIndex[i]];
             }
               timer=0;       
        }     
   }
}
