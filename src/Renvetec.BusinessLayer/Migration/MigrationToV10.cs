/*
 * Migration to database version 10 that extends the stored excluded-words setting. It reads the
 * current value and appends a fixed block of release, codec, source and site tokens. It passes the
 * combined words to a new TitleCleaner and writes back the string that the cleaner produces, then
 * saves.
 */
using System.Linq;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV10 : MigrationTask
    {
        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 10; }
        }

        protected override void DoWork()
        {
            var exclusionString =
                Repository.SettingsRepository.GetDictValue(DatabaseParameters.ExcludedWords);
            var titleCleaner = new BusinessLayer.Scrap.TitleCleaner();
            // A missing setting is treated as an empty list, so the concatenation below always has
            // a string to append to.
            if (exclusionString == null)
                exclusionString = "";

            // Add the new exclusion words to the exclusion list
            exclusionString += " frenchpopcorn documentaire fichierpart1 fichierpart2 blurayfrench dvdscreener avchd1080p interlaced remastered tetralogie truefrench uncensored hexalogie integrale noscreens proteigon subfrench subforced uploader01 extended uploader02 hqsubbed internal nlsubbed screener uploader03 trilogie 2160p 1080p24 1080p30 1080p50 1080p60 abitbol ac3720p dilogie fastsub kultura limited mistick moevies unrated bdremux hdready 720p24 720p50 480p 576p dividi dvdrip freng fullbr hqxvid nerdhd otherz part01 part02 vostfr webrip german disney hdclub proper volume sample itunes netflix youtube season 02:20 02:35 02:39 04:03 16:09 1080i 1080p 1o8op brrip dolby imtoo multi muxhd rerip rough secam uncut avchd remux brrip bdrip m720p bonus hdrip hdlight 1080 1o8o 720p 72op aac aac2 divx docu dtch dxva esir f4st gaïa h254 h264 h265 hdma ivtc mind njoy ntsc par2 stff x265 hevc vp9 yenc film rapidgator speedyshare torrent x264 hdtv ultrahd xvid disc imax disk 169 264 aac avi cd1 cd2 doc dvd gks hdd hdz jpg m@h mkv nfo stf stl stv tmb vff rip dts eng vts ac3 blu fhd www t00 avc jmt 720 2d 3d 7z fr uhd hdrip hq md r5 vf vl hd dl bd bluray 60fps 4k openload staxrip gigaup uptobox nontonbioskop21 hotfile megaupload download nhanc3 framestor beyondhd subs ";
            // Splitting on single spaces with RemoveEmptyEntries drops the empty pieces left by
            // the leading and trailing spaces and by any doubled spaces. For example, a stored
            // "foo" becomes "foo frenchpopcorn … subs ", which splits into "foo", "frenchpopcorn",
            // …, "subs". A null setting gives an empty first piece, which is discarded.
            var exclusionList =
                exclusionString.Split(new[] {" "}, System.StringSplitOptions.RemoveEmptyEntries).ToArray();
            titleCleaner.AddExclusionList(exclusionList);

            // The setting is overwritten with the cleaner's own serialisation and not with the raw
            // concatenated string, so its final format is whatever GetExclusionListInString
            // produces.
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.ExcludedWords,
                titleCleaner.GetExclusionListInString());


            Repository.SaveChanges();
        }
    }
}
