/*
 * Builds the default excluded-words setting. A space-separated word list is split into an array
 * and passed to a TitleCleaner through AddExclusionList. The cleaner's string form of its
 * exclusion list is then stored under DatabaseParameters.ExcludedWords and saved.
 */
using System;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV55 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 55; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            // The string begins and ends with a space. The split below uses RemoveEmptyEntries, so
            // those spaces and any doubled space yield no empty words.
            string defaultRemoveString = @" frenchpopcorn documentaire fichierpart1 fichierpart2 blurayfrench dvdscreener avchd1080p interlaced remastered tetralogie truefrench uncensored hexalogie integrale noscreens proteigon subfrench subforced calvar75 extended freek911 hqsubbed internal nlsubbed screener starky22 trilogie 2160p 1080p24 1080p30 1080p50 1080p60 abitbol ac3720p dilogie fastsub kultura limited mistick moevies unrated bdremux hdready 720p24 720p50 480p 576p dividi dvdrip freng fullbr hqxvid nerdhd otherz part01 part02 vostfr webrip german disney hdclub proper volume sample itunes netflix youtube season 02:20 02:35 02:39 04:03 16:09 1080i 1080p 1o8op brrip dolby imtoo multi muxhd rerip rough secam uncut avchd remux brrip bdrip m720p bonus hdrip hdlight 1080 1o8o 720p 72op aac aac2 divx docu dtch dxva esir f4st gaïa h254 h264 h265 hdma ivtc mind njoy ntsc par2 stff x265 hevc vp9 yenc film rapidgator speedyshare torrent x264 hdtv ultrahd xvid disc imax disk 169 264 aac avi cd1 cd2 doc dvd gks hdd hdz jpg m@h mkv nfo stf stl stv tmb vff rip dts eng vts ac3 blu fhd www t00 avc jmt 720 2d 3d 7z fr uhd hdrip hq md r5 vf vl hd dl bd bluray 60fps 4k openload staxrip gigaup uptobox nontonbioskop21 hotfile megaupload download nhanc3 framestor beyondhd subs ";

            var titleCleaner = new TitleCleaner();
            var tab = defaultRemoveString.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            titleCleaner.AddExclusionList(tab, true);
            // The stored value comes from GetExclusionListInString, not from defaultRemoveString.
            // It therefore reflects what AddExclusionList kept and how TitleCleaner formats the
            // list.
            Repository.SettingsRepository.SetDictValue(Common.Database.DatabaseParameters.ExcludedWords, titleCleaner.GetExclusionListInString());
            Repository.SaveChanges();
        }
    }
}
