<?php
// STAND-IN for the Silvertool web pages that Silvertool-sync calls (not this project's code):
// - sources/webservices/sync-webservices.php, the server's (and the poste's) web services, each action doing
//   its work on the MariaDB database named in the request;
// - sources/interne/sync_bdd/sync_exec.php and sync_desactiver_silvertool_poste.php, the poste's pages.
// Run with PHP's built-in server: php -S 127.0.0.1:8081 router.php (server), and for the poste
// php -S 127.0.0.1:8082 -t <Silvertool folder of the poste> router.php. Other paths are served as files.
// Errors answer HTTP 500 with the message.

const SEP_ENREG = '#s|E%p#';
const SEP_CHAMP = '#%S|Ep#';

$chemin = parse_url($_SERVER['REQUEST_URI'], PHP_URL_PATH);
try {
    if (substr($chemin, -strlen('sources/webservices/sync-webservices.php')) === 'sources/webservices/sync-webservices.php')
        echo webservice($_POST);
    elseif (substr($chemin, -strlen('sync_bdd/sync_exec.php')) === 'sync_bdd/sync_exec.php')
        echo syncExec($_GET);
    elseif (substr($chemin, -strlen('sync_bdd/sync_desactiver_silvertool_poste.php')) === 'sync_bdd/sync_desactiver_silvertool_poste.php')
        echo desactiverPoste($_GET);
    else
        return false;
} catch (Throwable $e) {
    http_response_code(500);
    echo $e->getMessage();
}

// Restructuring of the poste's database: done when the dossier's configuration file is there.
function syncExec(array $p): string
{
    $fichier = $_SERVER['DOCUMENT_ROOT'] . $p['config-conf'];
    return is_file($fichier) ? 'ok' : 'Fichier de configuration introuvable : ' . $p['config-conf'];
}

// The poste's users are switched off (desactiver-ok=1) or on again (0): kept as a file in the poste's folder.
function desactiverPoste(array $p): string
{
    $drapeau = $_SERVER['DOCUMENT_ROOT'] . '/utilisateurs-desactives.flag';
    if ($p['desactiver-ok'] === '1') touch($drapeau);
    elseif (is_file($drapeau)) unlink($drapeau);
    return 'ok';
}

function webservice(array $p): string
{
    $bdd = new PDO('mysql:host=' . $p['host'] . ';port=' . $p['port'] . ';dbname=' . $p['database'] . ';charset=utf8',
                   $p['user'], $p['password'], [PDO::ATTR_ERRMODE => PDO::ERRMODE_EXCEPTION]);
    $bdd->exec("SET SESSION sql_mode = ''");
    $flux = sys_get_temp_dir() . '/silvertool-ws-' . preg_replace('/\W/', '', $p['codePoste'] ?? '') . '-' . $p['database'];
    switch ($p['action']) {
        case 'connection-active-ok':
            return 'ok';
        case 'count':
            return (string)$bdd->query('SELECT COUNT(*) FROM (' . $p['request'] . ') AS REQ_PRINC')->fetchColumn();
        case 'export-datas':
            if (!isset($p['fields'])) {
                // Any request, values in @p0, @p1... (URL-encoded, as the records' text): its rows, or nothing.
                $parametres = [];
                foreach ($p as $cle => $valeur)
                    if (preg_match('/^p\d+$/', $cle)) $parametres[$cle] = urldecode($valeur);
                $requete = $bdd->prepare(preg_replace('/@(p\d+)\b/', ':$1', $p['request']));
                $requete->execute($parametres);
                return $requete->columnCount() > 0 ? enregistrements($requete->fetchAll(PDO::FETCH_NUM)) : '';
            }
            // A packet of a table: "count|to-fetch|records"; a packet larger than tailleMaxiPaquet is kept
            // for transfert-stream-export and to-fetch is its length.
            $lignes = $bdd->query($p['request'])->fetchAll(PDO::FETCH_NUM);
            $donnees = enregistrements($lignes);
            $taille = (int)$p['tailleMaxiPaquet'];
            if ($taille > 0 && strlen($donnees) > $taille) {
                file_put_contents($flux . '-export', $donnees);
                return count($lignes) . '|' . strlen($donnees) . '|';
            }
            return count($lignes) . '|0|' . $donnees;
        case 'transfert-stream-export':
            return substr(file_get_contents($flux . '-export'), (int)$p['indice-debut'], (int)$p['taille-paquet-extraction']);
        case 'transfert-stream-import':
            file_put_contents($flux . '-import', datas($p), isset($p['new-stream-import']) ? 0 : FILE_APPEND);
            return 'ok';
        case 'import-datas':
            return importe($bdd, $p, isset($p['from-file']) ? file_get_contents($flux . '-import') : datas($p));
        case 'post-synchro':
            // Priority fields written back to the source records: [id, {field: value}] in base64 JSON.
            foreach (json_decode(base64_decode($p['datas1']), true) as [$id, $valeurs]) {
                $set = implode(', ', array_map(fn($c) => "`$c` = ?", array_keys($valeurs)));
                $bdd->prepare("UPDATE `{$p['tableName']}` SET $set WHERE `{$p['idTable']}` = ?")->execute([...array_values($valeurs), $id]);
            }
            return 'ok';
        case 'export-big-datas':
            // The request's records, one a line with fields separated by SEP_ENREG and NULL as \N, zipped for the FTP download.
            $lignes = $bdd->query($p['request'])->fetchAll(PDO::FETCH_NUM);
            $dossier = (getenv('SILVERTOOL_FTP_DIR') ?: sys_get_temp_dir() . '/silvertool-ftp') . '/silvertool-serveur/sources/webservices/' . $p['codePoste'];
            @mkdir($dossier, 0777, true);
            $zip = new ZipArchive();
            $zip->open($dossier . '/stream.zip', ZipArchive::CREATE | ZipArchive::OVERWRITE);
            $zip->addFromString('stream.txt', implode('', array_map(fn($l) => implode(SEP_ENREG, array_map(fn($v) => $v ?? '\N', $l)) . "\r\n", $lignes)));
            $zip->close();
            return (string)count($lignes);
    }
    throw new Exception('Action inconnue : ' . $p['action']);
}

function enregistrements(array $lignes): string
{
    return implode(SEP_ENREG, array_map(fn($l) => implode(SEP_CHAMP, array_map(fn($v) => $v ?? '', $l)), $lignes));
}

// The records' text comes URL-encoded in datas1, datas2..., so that no value can cut the request's parameters.
function datas(array $p): string
{
    $datas = '';
    for ($i = 1; isset($p['datas' . $i]); $i++) $datas .= urldecode($p['datas' . $i]);
    return $datas;
}

// Adds or updates the records on this database as Silvertool-sync does in direct access: the newer one wins,
// the receiving side's priority fields stay; answers "created|modified|ignored" and the priority fields to
// write back to the source.
function importe(PDO $bdd, array $p, string $donnees): string
{
    if ($donnees === '') return '0|0|0';
    $table = $p['tableName'];
    $id = $p['idTable'];
    $champs = explode(',', $p['fields']);
    $types = explode(',', $p['fieldsTypes']);
    $proteges = isset($p['champsProteges']) ? explode(',', $p['champsProteges']) : [];
    $depuisServeur = isset($p['extractionDepuisServeurOk']);
    $nouvelleDate = $p['nouvelleDateSynchro'];
    if (isset($p['cancelReplaceOk']) && $p['no-passe'] === '0') $bdd->exec("TRUNCATE TABLE `$table`");

    $nb = ['crees' => 0, 'modifies' => 0, 'ignores' => 0];
    $retours = [];
    $lecture = $bdd->prepare('SELECT ' . implode(', ', array_map(fn($c) => "`$c`", array_merge(['SYS_DATE_MODIFICATION', 'SYS_HEURE_MODIFICATION'], $proteges)))
                             . " FROM `$table` WHERE `$id` = ?");
    foreach (explode(SEP_ENREG, $donnees) as $enreg) {
        $source = array_combine($champs, explode(SEP_CHAMP, $enreg));
        foreach ($champs as $i => $c)
            if ($source[$c] === '' && in_array($types[$i], ['date', 'time', 'datetime'])) $source[$c] = null;
        if (array_key_exists('SYS_SYNCHRO_DATE_ENREG', $source)) $source['SYS_SYNCHRO_DATE_ENREG'] = $depuisServeur ? null : $nouvelleDate;
        if (array_key_exists('SYS_SYNCHRO_CODE_POSTE', $source)) $source['SYS_SYNCHRO_CODE_POSTE'] = $depuisServeur ? '' : $p['codePoste'];
        $valeurId = $source[$id];
        $lecture->execute([$valeurId]);
        $cible = $lecture->fetch(PDO::FETCH_ASSOC);
        if ($cible === false) {
            $bdd->prepare("INSERT INTO `$table` (`" . implode('`, `', $champs) . '`) VALUES (' . implode(', ', array_fill(0, count($champs), '?')) . ')')
                ->execute(array_values($source));
            $nb['crees']++;
            continue;
        }
        if ((int)$p['noColDateModif'] < 0 || $source['SYS_DATE_MODIFICATION'] . ' ' . $source['SYS_HEURE_MODIFICATION']
                                              <= $cible['SYS_DATE_MODIFICATION'] . ' ' . $cible['SYS_HEURE_MODIFICATION']) {
            $nb['ignores']++;
            continue;
        }
        unset($source[$id]);
        if ($proteges) {
            $differences = array_filter($proteges, fn($c) => (string)$source[$c] !== (string)$cible[$c]);
            foreach ($proteges as $c) unset($source[$c]);
            if ($depuisServeur) {
                $source['SYS_DATE_MODIFICATION'] = substr($nouvelleDate, 0, 10);
                $source['SYS_HEURE_MODIFICATION'] = substr($nouvelleDate, 11);
            }
            if ($differences) {
                $retour = array_intersect_key($cible, array_flip($proteges));
                if ($depuisServeur)
                    $retour = ['SYS_DATE_MODIFICATION' => substr($nouvelleDate, 0, 10), 'SYS_HEURE_MODIFICATION' => substr($nouvelleDate, 11),
                               'SYS_SYNCHRO_DATE_ENREG' => null, 'SYS_SYNCHRO_CODE_POSTE' => ''] + $retour;
                $retours[] = [$valeurId, $retour];
            }
        }
        $bdd->prepare("UPDATE `$table` SET " . implode(', ', array_map(fn($c) => "`$c` = ?", array_keys($source))) . " WHERE `$id` = ?")
            ->execute([...array_values($source), $valeurId]);
        $nb['modifies']++;
    }
    return implode('|', $nb) . ($retours ? '|' . base64_encode(json_encode($retours)) : '');
}
