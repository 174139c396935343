/*
 * Session request to /gasha/exec_gasha.php that runs one gasha by id. The response holds get_list
 * and direction_list. get_list has one GetList per card obtained, with its serial number, level,
 * skill level, exp, max level and a new flag. direction_list is a single set of codes for the
 * draw's presentation scenes.
 */
using System.Collections.Generic;


namespace WebAPI.Gen
{
    public class ExecGasha : GenAPI<ExecGasha.ExecGashaResponse>
    {
        public ExecGasha(int gasha_id)
        {
            useSession = true;
            url = "/gasha/exec_gasha.php";
            AddFormField("gasha_id", gasha_id);
        }

        public class ExecGashaResponse : SessionResponse
        {
            public ExecGashaResponse() {}
            /// <summary>
            /// get_list is a plain List, not a HashResponse, so its entries are read by index in
            /// the order given.
            /// </summary>
            public List<GetList> get_list { get; set;}
            public DirectionList direction_list { get; set;}

            public class GetList
            {
                public GetList() {}
                public int serial_no { get; set;}
                public int card_id { get; set;}
                public int card_level { get; set;}
                public int card_special_skill_level { get; set;}
                public int exp { get; set;}
                public int max_level { get; set;}
                /// <summary>
                /// Spelled new_flg here, while EndBattle's drop list uses new_flag.
                /// </summary>
                public int new_flg { get; set;}
            }

            public class DirectionList
            {
                public DirectionList() {}

                /// <summary>
                /// 1:赤、2:青、3:白
                /// </summary>
                public int scene1_weapon_color { get; set;}

                /// <summary>
                /// （限定ガチャのみ）（550-552）
                /// </summary>
                public int scene2_words_id { get; set;}

                /// <summary>
                /// 0:無し、1:ガレ率いる勇者パーティー、借金パーティー柳、借金パーティー龍
                /// </summary>
                public int scene3_guren_flg { get; set;}
            }
        }
    };
}
